using UnityEngine;
using System.IO;

public class unziptest : MonoBehaviour {

    private const string dbName = "arpeggio.db";
    private const string zipFileName = "arpeggio.zip";

    // Use this for initialization
    void Start () {

        // Expects the zip in persistentDataPath and extracts it into that same folder.
        var path = Path.Combine(Application.persistentDataPath, zipFileName);
        ZipUtil.Unzip(path, Application.persistentDataPath);

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
