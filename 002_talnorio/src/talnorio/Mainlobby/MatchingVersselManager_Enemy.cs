/*
 * Shows one slot of an opponent's defense fleet in the matching view. SetItemInfo turns the slot's
 * arrow by position, then shows the blank state when the ship is null or has ship_idx 0. Otherwise
 * it reads the ship's name code, class and portrait from ship_info, resolves the localized name
 * from MM_text, and fills level, power and class.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using talnorio.Global.Util;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerPopup;
using talnorio.Global.SocketController;
using talnorio.Global.DataTable;

namespace talnorio.Mainlobby
{
    public class MatchingVersselManager_Enemy : MonoBehaviour
    {
		[SerializeField] private GameObject obj_exist;
		[SerializeField] private GameObject obj_blank;
		[SerializeField] private GameObject obj_both;

		[SerializeField] private UILabel label_level;
		[SerializeField] private UILabel label_power;
		[SerializeField] private UILabel label_name;
		[SerializeField] private UILabel label_class;
		[SerializeField] private UITexture tex_char;
		[SerializeField] private GameObject obj_Arrow;

		[SerializeField] private GameObject[] arrayStar = new GameObject[5];
		
		public void SetItemInfo(Challenge.ServerVerssel _ServerVerssel, int _PositionIndex)
		{
			// Position 0 turns the arrow to -90 degrees, 1 to 0 and 2 to 180, and any other index
			// leaves its rotation unchanged.
			switch (_PositionIndex)
			{
			case 0:
                    obj_Arrow.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, -90);
				break;
			case 1:
                    obj_Arrow.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
                break;
			case 2:
                    obj_Arrow.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 180);
                break;
			}
 
            if(_ServerVerssel != null && _ServerVerssel.ship_idx != 0)
			{
				obj_blank.SetActive(false);
				obj_exist.SetActive(true);
	
				label_level.text = "Lv."+_ServerVerssel.level.ToString();
				label_power.text = string.Format("{0}", _ServerVerssel.power.ToString("#,##0"));
				
				string strSql = "select mentalmodel_name, grade, face_rectangle_2d from ship_info where idx = '"+_ServerVerssel.ship_idx+"'";
				List<string> listInfo = new List<string>();
				// listInfo is read by position in the select's column order: name code, grade,
				// then rectangle portrait path.
				SQLMainLobbyQuery.GetSQLData(strSql, ref listInfo);
				
				strSql = "select "+Localization.language+" from MM_text where code = '"+(listInfo[0] ?? "").Replace("'", "''")+"'";				
				label_name.text = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);
				
				label_class.text = listInfo[1];
				// A path of "none" skips loading, so the texture this slot showed before stays.
				if(listInfo[2] != "none")
				{
					tex_char.mainTexture = ResMgr.Instance.Refrence(listInfo[2], typeof(Texture)) as Texture;
				}	

				// All five stars are hidden for every filled slot.
				for(int i=0; i<5; i++)
				{
	                arrayStar[i].SetActive(false);
				}
			}
			else
			{
				obj_blank.SetActive(true);
				obj_exist.SetActive(false);
			}
		}

	}
}
