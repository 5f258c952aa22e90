/*
 * Holds plain data classes for the main lobby and keeps a small lobby save as JSON in PlayerPrefs
 * under the key "MainLobbySave". Load and Save both normalize the raid event-scene list to exactly
 * three entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class BattleMainFleetInfo
    {
        public long totalPower = 0;
        public string fleetName = string.Empty;
        public MentalModel[] arrayMentalModel = new MentalModel[3];

        public class MentalModel
        {
            public int    level      = 0;
            public string strImgPath = string.Empty;
            public int    StarNum    = 0;
            public string strName    = string.Empty;
        }

        /// <summary>
        /// All three entries are filled, so callers can read them without null checks.
        /// </summary>
        public BattleMainFleetInfo()
        {
            totalPower = 0;
            fleetName  = string.Empty;
            for (var i = 0; i < 3; i++)
            {
                arrayMentalModel[i] = new MentalModel();
            }
        }
    }

    public class Manage_MainlobbySave
    {
        public class MainLobby_Save
        {
            public int nextTutorialBlockStep = 0;
            public List<int> play_raid_eventscene = new List<int>();
        }
        public MainLobby_Save data = new MainLobby_Save();

        public Manage_MainlobbySave()
        {
        }

        private void Init_RaidEventScene()
        {
            data.play_raid_eventscene.Clear();
            for (var i = 0; i < 3; i++)
            {
                data.play_raid_eventscene.Add(0);
            }
        }

        public void Load()
        {
            if (PlayerPrefs.HasKey($"MainLobbySave") == true)
            {
                data = JsonConvert.DeserializeObject<MainLobby_Save>(PlayerPrefs.GetString($"MainLobbySave"));
            }
            // A missing key keeps the default data; a list of any other length, e.g. two entries,
            // is reset to [0, 0, 0] and its stored values are dropped.
            if (data.play_raid_eventscene.Count != 3)
            {
                Init_RaidEventScene();
            }
        }

        public void Save()
        {
            if (data.play_raid_eventscene.Count != 3)
            {
                Init_RaidEventScene();
            }

            var saveText = JsonConvert.SerializeObject(data);
            PlayerPrefs.SetString($"MainLobbySave", saveText);
            // Writes the preferences to storage now rather than waiting for application exit.
            PlayerPrefs.Save();
        }

    }
}
