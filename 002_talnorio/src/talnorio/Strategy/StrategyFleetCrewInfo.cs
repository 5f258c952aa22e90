/*
 * Fills one crew slot from its JSON: idx selects the localized name and round portrait from
 * crew_text joined with crew_info, and the level is shown as given.
 */
using UnityEngine;

using talnorio.Global.Util;
using talnorio.Global.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using talnorio.Mainlobby;
using talnorio.Naming;


using UniRx;
using talnorio.databox;

namespace talnorio.Strategy
{
	public class StrategyFleetCrewInfo : MonoBehaviour
	{
		[SerializeField] protected UISprite skillImg;
		[SerializeField] protected UITexture charImg;
		[SerializeField] protected GameObject disable;
		[SerializeField] protected UILabel crewName;
		[SerializeField] protected UILabel lvText;
		
		public void SetData(JObject _data)
		{	
			DataTable result = Singleton<SqliteDBMgr>.Instance.Execute("SELECT t." + Localization.language + ", i.face_circle_2d, i.grade, i.type FROM crew_text AS t LEFT JOIN crew_info AS i ON t.code = i.name WHERE i.idx =" + _data.Value<int>("idx"));
					
			charImg.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(result[0]["face_circle_2d"].ToString());
			
			// The name column is the current language code, the same column the query selected.
			crewName.text = result[0][Localization.language].ToString();
			
			lvText.text = _data.Value<string>("level");
		}
	}
}
