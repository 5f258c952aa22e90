/*
 * Blurs the UITexture on this object through a new talnorio/GaussianBlur_NGUI material made on
 * each enable, and copies blur into _Size every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
/// <summary>
///NGUI 模糊脚本
/// </summary>
public class GaussianBlur_NGUI : MonoBehaviour
{
    [Range(0, 20)]
    public float blur;
    UITexture uiTex;
    Shader shader;
    void Awake()
    {
        uiTex = GetComponent<UITexture>();
        uiTex.enabled = false;
        shader = Shader.Find("talnorio/GaussianBlur_NGUI");
    }

    void Start()
    {
    }

    void OnEnable()
    {
        shader = Shader.Find("talnorio/GaussianBlur_NGUI");
        uiTex.material = new Material(shader);
        uiTex.enabled = true;
    }

    void Update()
    {
        uiTex.material.SetFloat("_Size", blur);
    }
}
