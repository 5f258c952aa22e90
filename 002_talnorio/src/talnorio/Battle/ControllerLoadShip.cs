/*
 * Holds a serialized battle team; there is no runtime behavior because Start is empty.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle
{ 
    public class ControllerLoadShip : MonoBehaviour
    {
        #region msg
        #endregion

        [SerializeField]
        private scene_battle.Team team;              //내팀인지 나의 상태창에 나타나기위해서 있어야함.

        void Start()
        {
            
        }
    }
    
}
