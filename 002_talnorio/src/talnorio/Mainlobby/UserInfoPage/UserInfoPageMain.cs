/*
 * Coordinates the user info page's top, middle and bottom sections. Init hands this controller to
 * the middle and bottom sections once. Refresh requests fresh account data, and only in its
 * callback refreshes middle and bottom and shows the account's main_mentalmodel at the top. The
 * other methods pass selections and view or model switches on to the top or middle section.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using talnorio.databox;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageMain : MonoBehaviour
    {
        [SerializeField]
        GameObject top = null;
        [SerializeField]
        GameObject middle = null;
        [SerializeField]
        GameObject bottom = null;

        /// <summary>
        /// Guards Init so the middle and bottom sections are set up only once, however often the
        /// page opens.
        /// </summary>
        bool isInit = false;

        public void Init()
        {
            if (false == isInit)
            {
                middle.GetComponent<UserInfoPageMiddle>().Init(this);
                bottom.GetComponent<UserInfoPageBottom>().Init(this);
                isInit = true;
            }
        }

        public void Refresh()
        {
            // The sections read databox.Core.data["account"], so they are refreshed inside the
            // callback, after the new account data has arrived.
            scene_mainlobby.Instance.packetManager.ReqAccountData(() =>
            {
                middle.GetComponent<UserInfoPageMiddle>().Refresh();
                bottom.GetComponent<UserInfoPageBottom>().Refresh();
                JToken data = JToken.Parse(databox.Core.data["account"].Value);
                top.GetComponent<UserInfoPageTop>().Refresh(data.Value<long>("main_mentalmodel"));
            });
        }

        public void OnSelectItem(long uid)
        {
            top.GetComponent<UserInfoPageTop>().Refresh(uid);
        }

        public void ChangeView(UserInfoPageMiddle.RType _type)
        {
            middle.GetComponent<UserInfoPageMiddle>().ChangeView(_type);
        }

        public void ChangeModel(UserInfoPageMiddle.CType _type)
        {
            middle.GetComponent<UserInfoPageMiddle>().ChangeModel(_type);
        }
    }
}
