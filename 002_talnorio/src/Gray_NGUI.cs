/*
 * Grays the UITexture on this object through a new Gray_NGUI material made on each enable, and
 * copies gray into _Gray every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gray_NGUI : MonoBehaviour
{
    [Range(0, 1)]
    public float gray;
    UITexture uiTex;
    Shader shader;
    void Awake()
    {
        uiTex = GetComponent<UITexture>();
        uiTex.enabled = false;
        shader = Shader.Find("talnorio/NGUI/Gray_NGUI");
    }

    void Start()
    {
        // Replaces any inspector value with 1 when Start runs.
        gray = 1;

    }

    void OnEnable()
    {
        shader = Shader.Find("talnorio/NGUI/Gray_NGUI");
        uiTex.material = new Material(shader);
        uiTex.enabled = true;
    }

    void Update()
    {
        uiTex.material.SetFloat("_Gray", gray);
    }
}
