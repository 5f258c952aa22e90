/*
 * Marks an object hierarchy for the outline effect. Enabled instances sit in a static set that
 * controller_layer walks. Awake stores each mesh and skinned renderer's material array under its
 * instance ID and colors a shared outline material. convert_to_outline swaps those materials for
 * the outline material and moves the hierarchy to the "outLine" layer; convert_to_restore puts
 * back the stored arrays and the layer recorded in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace talnorio.graphic.posteffect
{
    public class outlineFXComponent : MonoBehaviour
    {

        [SerializeField]
        private Color mClr;
        Shader mShader;
        Renderer[] rers;
        MeshRenderer[] mrs;
        SkinnedMeshRenderer[] smrs;
        private Material _outlineMat;

        /// <summary>
        /// Maps each renderer's instance ID to its material array; doPrepare fills it once and
        /// restore reads it back.
        /// </summary>
        private Dictionary<int, Material[]> materialset = new Dictionary<int, Material[]>();

        private string defaultlayer = "Default";

        // Use this for initialization
        void Awake()
        {

            
            doPrepare();
        }

        void Start () {

            // This is recorded after Awake; restore moves every object in the hierarchy to this
            // root layer.
            defaultlayer = LayerMask.LayerToName(gameObject.layer);

        }

        /// <summary>
        /// The set is static and shared by all instances; it holds only enabled components, since
        /// OnEnable adds and OnDisable removes.
        /// </summary>
        static HashSet<outlineFXComponent> compList = new HashSet<outlineFXComponent>();
        public static HashSet<outlineFXComponent> COMPLIST
        {
            get
            {
                return compList;
            }
        }
        private void Regist(outlineFXComponent comp)
        {
            compList.Add(comp);
        }


        
        private void unregist(outlineFXComponent comp)
        {

            compList.Remove(comp);
        }


        void OnEnable()
        {

            Regist(this);
           
        }


        void OnDisable()
        {

            unregist(this);
        }

        private Material outlineMat
        {
            get
            {
                if (_outlineMat == null)
                {
                    if (mShader == null)
                        mShader = Shader.Find("Hidden/talnorio/PostEffect/outlineFX");
                    _outlineMat = new Material(mShader);
                }
                return _outlineMat;
            }
        }

        private void doPrepare()
        {

            ArrayList mlist = new ArrayList();
            // Only renderers present at Awake are stored, so renderers added later are not
            // converted. Reading materials gives each renderer its own material instances, and
            // restore assigns those instances back.
            mrs = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in mrs)
            {
                mlist.Clear();
                Material[] _mats = mr.materials;
                for (int i = 0; i < mr.materials.Length; i++)
                {
                    mlist.Add(_mats[i]);

                }
                // Dictionary.Add throws on a repeated key, but each renderer's instance ID appears
                // only once here.
                materialset.Add(mr.GetInstanceID() ,mlist.ToArray(typeof(Material)) as Material[]);


            }

            ArrayList mlist2 = new ArrayList();
            smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer smr in smrs)
            {

                Material[] mats = smr.materials;
                materialset.Add(smr.GetInstanceID() , mats);
            }

            outlineMat.SetColor("_OutlineColor", mClr);
        }

        private void convert_material_outline()
        {

            // The same outlineMat fills every slot, so all submeshes draw with one material. The
            // edited array has to be assigned back because materials returns a copy.
            foreach (MeshRenderer mr in mrs)
            {
                Material[] _mats = mr.materials;
                for (int i = 0; i < mr.materials.Length; i++)
                {
                    _mats[i] = outlineMat;

                }
                mr.materials = _mats;
            }

            foreach (SkinnedMeshRenderer smr in smrs)
            {

                Material[] mats = smr.materials;
                for (int i = 0; i < smr.materials.Length; i++)
                {
                    mats[i] = outlineMat;
                }
                smr.materials = mats;
            }
        }
        private void convert_material_default()
        {

            foreach (MeshRenderer mr in mrs)
            {
                // mrs and smrs are the same renderers doPrepare stored, so every key is present.
                Material[] _mats = materialset[mr.GetInstanceID()];

                mr.materials = _mats;
            }

            foreach (SkinnedMeshRenderer smr in smrs)
            {

                Material[] mats = materialset[smr.GetInstanceID()];

                smr.materials = mats;
            }
        }


        /// <summary>
        /// Sets the layer on p and then, depth first, on all of its descendants.
        /// </summary>
        private void layer_to_child(Transform p, int layer)
        {
            p.gameObject.layer = layer;
            foreach (Transform c in p)
            {
                layer_to_child(c ,layer);
                
            }
        }

        public void convert_to_outline()
        {
            convert_material_outline();
            // Moving to this layer puts the hierarchy inside the outline camera's culling mask.
            layer_to_child(this.transform, LayerMask.NameToLayer("outLine"));
        }


        public void convert_to_restore()
        {
            convert_material_default();
            layer_to_child(this.transform, LayerMask.NameToLayer(defaultlayer));
            
        }

        private void attachChild_outlineobj(Transform p)
        {
            foreach (Transform c in p)
            {
                MeshFilter mf = c.gameObject.GetComponent<MeshFilter>();

                // The name check skips objects already named outlineObj.
                if( mf != null && mf.gameObject.name != "outlineObj")
                { 

                    Material[] _mats = new Material[mf.mesh.subMeshCount];
                    for (int i = 0; i < _mats.Length ; i++)
                    {
                        _mats[i] = new Material(outlineMat);
                    }

                    // The clone becomes a child of the original with an identity local transform,
                    // so it sits exactly on top of the original.
                    Transform copychild = Instantiate<Transform>(c);
                    copychild.parent = c;
                    GameObject g = copychild.gameObject;
                    g.name = "outlineObj";
                    g.transform.localPosition = Vector3.zero;
                    g.transform.localRotation = Quaternion.identity;
                    g.transform.localScale = Vector3.one;
                }

                attachChild_outlineobj(c);
            }
        }

        private void drawMesh2RT()
        {
	        //通常のアセットデータ描画(meshfilter)
		    MeshFilter[] mfs = GetComponentsInChildren<MeshFilter> ();
    		// Queues each submesh with the outline material on layer 0 at the filter's world
    		// position and rotation; no scale is passed.
    		foreach (MeshFilter mf in mfs) {
    			for (int i = 0; i < mf.sharedMesh.subMeshCount; i++) {
    				Graphics.DrawMesh (
    					mf.sharedMesh,
    					mf.transform.position,
    					mf.transform.rotation,	
    					outlineMat,
    					0,null,
    					i	
    					);
    			}
    		}
            Animator ani = GetComponent<Animator>();
		    SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
            ArrayList list = new ArrayList();
    		foreach (SkinnedMeshRenderer smr in smrs) {


    			// Each skinned mesh is baked into a new copy so the current pose is drawn; the
    			// copies are destroyed at the end of this method.
    			Mesh bakedMesh = Instantiate ( smr.sharedMesh) as Mesh;
                smr.BakeMesh(bakedMesh);
    			for (int i = 0; i < smr.sharedMesh.subMeshCount; i++) {
    				Graphics.DrawMesh (
    					bakedMesh,
    					smr.transform.position,
    					smr.transform.rotation,
    					outlineMat,
    					0, null,
    					i	
    					);
    			}

                list.Add(bakedMesh);
    		}

            foreach(Mesh m in list)
            {
                Destroy(m);
            }

        }
        // Update is called once per frame
        void Update()
        {
        }
    }
}
