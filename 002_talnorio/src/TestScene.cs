using UnityEngine;
using System;
using System.Collections;
using UniRx;
using talnorio.databox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

using UnityEngine.SceneManagement;

public class TestScene : MonoBehaviour {

    IEnumerator Start() {
        Core.init();
        Core.data["account"].Subscribe(jsondata => {
        });

        Core.data["account"].Subscribe(jsondata => {
        });


        JObject main_lobby = JObject.Parse(Core.data["main_lobby"].Value);

        if (Core.data.ContainsKey("crews")) {
            string original = Core.data["crews"].Value;
            // 서버측 crews 정리
            JArray arr = JArray.Parse(original);
            // crew_idx is compared as text, so both the number 21001 and the string "21001" match.
            var update = from tmp in arr where (tmp["crew_idx"] + "") == "21001" select tmp;
            foreach (JToken val in update) {
                val["uid"] = "hey";
            }
            // The whole array is serialized. A five-entry array with one match is stored
            // back as a five-entry array.
            string x = JsonConvert.SerializeObject(arr);
            Core.data["crews"].Value = x;
        }
        yield return null;



    }

    void OnSuccessLogin() {


    }
    void OnFailLogin() {

    }

    // Update is called once per frame
    void Update() { }
}
