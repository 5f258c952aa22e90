/*
 * Loads the top-level properties of DataboxSchema.json from StreamingAssets into a static
 * dictionary of reactive strings, one per property name. init loads only while the dictionary is
 * empty, so calling it again retries a load that failed before adding anything.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using UniRx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace talnorio.databox
{
    public class Core
    {
        public const string KEY_DEVDATA = "KEY_DEVDATA";
        public static Dictionary<string,ReactiveProperty<string>> data = new Dictionary<string, ReactiveProperty<string>>();

        static string scheme = string.Empty;

        public static void init() {
            if (data.Keys.Count > 0)
                return;

            MakeFromJsonFileToDic();
        }

        private static void MakeFromJsonFileToDic() {

            // Any exception in this block is swallowed, leaving data with whatever entries were
            // added before it.
            try {
                var fileName = "DataboxSchema.json";

				var filePath = System.IO.Path.Combine(Application.streamingAssetsPath+"/", fileName);
	      		// The request is polled in a tight loop until done, blocking the calling thread
	      		// for the whole read.
	      		WWW www = new WWW (filePath);
	      		while (!www.isDone) ;
				scheme = www.text;
                var decode = JObject.Parse(scheme);
                foreach (var a in decode) {
                    var rp = new ReactiveProperty<string>("__NONE__");
                    // Each value becomes the property's JSON token as text, replacing the
                    // "__NONE__" placeholder at once.
                    rp.Value = a.Value.ToString();
                    data.Add(a.Key, rp);
                }
            } catch (Exception) {}
        }
    }
}
