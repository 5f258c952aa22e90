/*
 * Writes the serialized ambient color and skybox into global render settings on each enable, and
 * again whenever Refresh is called.
 */
using UnityEngine;

public class ControllerAmbientChanger : MonoBehaviour
{
    [SerializeField]
    Color AmbientColor;
    [SerializeField]
    Material SkyBox;

    public void Refresh(){
        RenderSettings.ambientLight = AmbientColor;
        RenderSettings.skybox = SkyBox;
    }
	void OnEnable () {
        Refresh();
	}
	void OnDisable () {
        
    }
	void Start () {

	}
	void Update () {
		
	}
}
