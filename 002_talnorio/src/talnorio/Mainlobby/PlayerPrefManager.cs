/*
 * Saves a list of long IDs to PlayerPrefs as one JSON string under a key, and loads it back.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class PlayerPrefManager
    {

        //여러개의 아이템 아이디 값이 필요할때.
        public void			SavePlayerPrefList( string _PPKey, List<long> _List )
        {
            string sData = JsonConvert.SerializeObject(_List);
            PlayerPrefs.SetString(_PPKey, sData);
            PlayerPrefs.Save();
        }

        public void			LoadPlayerPrefList( string _PPKey, ref List<long> _List )
        {
            //읽는 방법.
            _List.Clear();
            if (PlayerPrefs.HasKey(_PPKey))
            {
                string sData = PlayerPrefs.GetString(_PPKey);
                // A missing key leaves the caller's list cleared. Otherwise the ref argument is
                // replaced by a newly deserialized list.
                _List = JsonConvert.DeserializeObject<List<long>>(sData);
            }
        }
    }
}
