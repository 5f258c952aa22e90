/*
 * Middle section of the user info page. It switches between the info view and the select view and
 * shows the selected model either as a 2D texture or as a 3D render. curUid holds the id of the
 * model on display; ShowModel resolves it through WarehouseDef.GetShipsData. ChangeView(Info)
 * resets curUid to the account's main_mentalmodel, OnSelectItem previews another item, and
 * OnChangeLastItem saves curUid as the new main model and then returns to the info view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Newtonsoft.Json.Linq;
using talnorio.databox;
using talnorio.Mainlobby.Warehouse;
using talnorio.Global.Util;
using talnorio.Global.Tutorial;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageMiddle : MonoBehaviour
    {
        public enum RType : byte
        {
            None,
            Info,
            Select
        }

        public enum CType : byte
        {
            None,
            M2D,
            M3D
        }

        [SerializeField]
        UITexture mentalImg = null;

        [SerializeField]
        GameObject infoView = null;
        [SerializeField]
        GameObject selectView = null;
        [SerializeField]
        GameObject m3dView = null;

        /// <summary>
        /// Defaults are the info view with the 3D model.
        /// </summary>
        RType rType = RType.Info;
        CType cType = CType.M3D;

        UserInfoPageMain ctrl = null;

        /// <summary>
        /// Empty until Refresh or ChangeView(Info) sets it; ShowModel and the select view parse it
        /// with long.Parse, so it must hold a number first.
        /// </summary>
        string curUid = string.Empty;

        void Awake()
        {

        }

        public void Init(UserInfoPageMain _ctrl)
        {
            ctrl = _ctrl;

            selectView.GetComponent<UserInfoPageSelectView>().Init(this);
            m3dView.GetComponent<WarehouseRTP>().Init(WarehouseRTP.ViewType.UserInfo);

            // Outside free play, the SkillLab page manager is told to add its tutorial button.
            if(!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                Page_SkillLab_Manager page = scene_mainlobby.Instance.GetPageManager(PageName.SkillLab) as Page_SkillLab_Manager;
                page.AddTutorialBtn();
            }
        }

        public void InitView()
        {
            // Resets to the 3D model each time. The model is shown first, and then
            // ChangeView(Info) reloads curUid and shows it again.
            cType = CType.M3D;
            ShowModel();
            ChangeView(RType.Info);
        }

        public void Refresh()
        {
            infoView.GetComponent<UserInfoPageInfoView>().Refresh();
            selectView.GetComponent<UserInfoPageSelectView>().Refresh();
            
            JToken data = JToken.Parse(databox.Core.data["account"].Value);
            curUid = data.Value<string>("main_mentalmodel");
            InitView();
            // The 3D view is initialised again after InitView has set up the model.
            m3dView.GetComponent<WarehouseRTP>().Init(WarehouseRTP.ViewType.UserInfo);
        }

        public void ChangeView(RType _type)
        {
            rType = _type;
            switch (rType)
            {
                case RType.Info:
                    infoView.SetActive(true);
                    selectView.SetActive(false);
                    JToken data = JToken.Parse(databox.Core.data["account"].Value);
                    // Points the top section at the account's main model, so leaving the select
                    // view undoes any unsaved preview.
                    ctrl.OnSelectItem(data.Value<long>("main_mentalmodel"));
                    curUid = data.Value<string>("main_mentalmodel");
                    ShowModel();
                    break;
                case RType.Select:
                    infoView.SetActive(false);
                    selectView.SetActive(true);
                    // Highlights the item currently on display in the select list.
                    selectView.GetComponent<UserInfoPageSelectView>().SelectItem(long.Parse(curUid));
                    break;
            }
        }

        public void ChangeModel(CType _type)
        {
            cType = _type;
            ShowModel();
        }

        public void ShowModel()
        {
            JObject userMentalData = WarehouseDef.GetShipsData(long.Parse(curUid));

            switch (cType)
            {
                case CType.M2D:
                    // Looks up the 2D texture name for the item's ship_idx and clears the 3D view
                    // so only the texture is visible.
                    DataTable dt = SqliteDBMgr.Instance.Execute("SELECT MM_model_2d FROM ship_info WHERE idx = " + userMentalData.Value<long?>("ship_idx"));
                    mentalImg.enabled = true;
                    mentalImg.mainTexture = ResMgr.Instance.Refrence<Texture>(dt[0]["MM_model_2d"].ToString());
                    m3dView.GetComponent<WarehouseRTP>().ResetItem();
                    break;
                case CType.M3D:
                    // Hides the 2D texture so only the 3D render is visible.
                    mentalImg.enabled = false;
                    m3dView.GetComponent<WarehouseRTP>().ShowMentalModel(userMentalData.Value<long>("ship_idx"));
                    break;
            }
        }

        /// <summary>
        /// Previews the tapped item in the top section and the model view without saving it; a null
        /// item is ignored.
        /// </summary>
        public void OnSelectItem(GameObject _item)
        {
            if (_item != null)
            {
                ctrl.OnSelectItem(_item.GetComponent<WarehouseItemBase>().Uid);
                curUid = _item.GetComponent<WarehouseItemBase>().Uid.ToString();
                ShowModel();
            }
        }

        public void OnChangeLastItem()
        {
            // curUid is inserted without quotes, so it is sent as a JSON number.
            string jsonText = "{ \"account\": { \"main_mentalmodel\": " + curUid + " } }";

            arpeggio.net.Connector.instance.queryGameData(jsonText, arpeggio.net.Connector.QueryCmd.MODIFY).Subscribe
            (
                data =>
                {
                    JToken rootReturnObject = JToken.Parse(data.resJson.ToString());
                    databox.Core.data["account"].Value = Newtonsoft.Json.JsonConvert.SerializeObject(rootReturnObject["account"]);
                    // Returning to the info view reloads curUid from the newly stored account, so
                    // the display follows the value the server kept.
                    ChangeView(RType.Info);
                },
                ex =>
                {
                }
            );
        }
    }
}
