/*
 * Links names to Unity objects through a serialized dictionary set in the inspector, and finds a
 * linker by its GameObject name. Lookups give either the stored object or a new instance of it,
 * and a missing key gives null.
 */
using System;
using System.Linq;

using UnityEngine;
namespace talnorio.Global.Util
{
    public class ResLinker : MonoBehaviour
    {
        [Serializable]
        public class DicObjectClass : SerializableDictionaryBase<System.String, UnityEngine.Object> { }

        [SerializeField] private DicObjectClass dicObjects;

        /// <summary>
        /// Searches the loaded ResLinker components and returns the first whose GameObject name
        /// matches; First throws when none matches.
        /// </summary>
        public static ResLinker Get(string linkerName)
        {
            ResLinker ret = null;

            ResLinker[] linkers = FindObjectsOfType<ResLinker>();
            var q = linkers.Where(l => l.name == linkerName);

            ret = q.First();

            return ret;
        }


        //1회 실행
        void Awake()
        {


        }
        //활성
        void Start()
        {


        }


        private void OnDestroy()
        {
        }
        void Update()
        {
        }

        public DicObjectClass DicObjects
        {
            get
            {
                return dicObjects;
            }
        }

        /// <summary>
        /// Instantiates the stored object; a missing key or any other failure returns null.
        /// </summary>
        public UnityEngine.Object Copy(string key)
        {
            UnityEngine.Object ret = null;
            try
            {
                ret = UnityEngine.Object.Instantiate(DicObjects[key]);
            }
            catch (System.Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored object itself, not a copy, or null if the key is absent.
        /// </summary>
        public UnityEngine.Object Refrence(string key)
        {

            UnityEngine.Object ret = null;
            try
            {
                ret = DicObjects[key];
            }
            catch (System.Exception)
            {

            }
            return ret;
        }
    }
}
