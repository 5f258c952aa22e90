/*
 * Copies the serialized render texture into a texture and saves it as a PNG named after it in the
 * persistent data path.
 */
using UnityEngine;

public class SaveRenderTarget : MonoBehaviour {
  [SerializeField]
  RenderTexture rt;

  public void Save() {
    // ReadPixels reads from the active render texture, so this must come first.
    RenderTexture.active = rt;
    var tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
    tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
    tex.Apply();
    
    var path = GetPath(rt.name);
    System.IO.File.WriteAllBytes(path, tex.EncodeToPNG());
  }

  string GetPath(string filename) {
    var path = Application.persistentDataPath + "/" + filename + ".png";
    return path;
  }

  // Use this for initialization
  void Start() {
  
  }
	
  // Update is called once per frame
  void Update() {
	
  }
}
