/*
 * Hides the UITexture on the same object in Awake and shows it again in Start, in edit mode as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GaussianBlur_NGUI_HIGHCOST : MonoBehaviour
{

    Material mat;
    UITexture uiTex;
    [Range(0, 1)]
    [SerializeField]
    private float blur;
    void Awake()
    {
        uiTex = GetComponent<UITexture>();
        uiTex.enabled = false;
    }

    void Start()
    {
        uiTex.enabled = true;
    }

    void Update()
    {

    }
}
