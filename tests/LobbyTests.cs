using NUnit.Framework;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>The main lobby's jobs, driven through its pages' own buttons and messages against the stand-in server.</summary>
public class LobbyTests
{
    static scene_mainlobby Lobby()
    {
        Assert.That(RunningGame.ReachLobby(), "reached the main lobby");
        var lobby = scene_mainlobby.Instance;
        if (lobby.NowPage != PageName.Main) MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main && lobby.server_finance != null && lobby.server_mailbox != null
            && ((Page_Shop_Manager)lobby.GetPageManager(PageName.Shop)).receiveServerData), "main page open with its data");
        return lobby;
    }

    static GameObject Find(PageName page, string path)
    {
        return scene_mainlobby.Instance.GetPageManager(page).transform.Find(path).gameObject;
    }

    static void Tap(PageName page, string path)
    {
        RunningGame.RunUntil(() => false, 32); // the lobby lets one tap a second through (30 frames a second)
        Find(page, path).SendMessage("OnClick");
    }

    [Test]
    public void MainPageShowsThePlayersDataFromTheServer()
    {
        Lobby();
        var data = RunningGame.Game.Data;
        Assert.That(Find(PageName.Main, "view/Layer_Depth_1/label_p_nickname").GetComponent<UILabel>().text, Is.EqualTo((string)data["account"]["nickname"]));
        Assert.That(Find(PageName.Main, "view/Layer_Depth_1/label_p_level").GetComponent<UILabel>().text, Is.EqualTo(data["account"]["level"].ToString()));
        Assert.That(RunningGame.RunUntil(() => Find(PageName.Common, "view/Layer_Depth_3/top/label_p_gold").GetComponent<UILabel>().text == data["finance"]["gold"].ToString(), 200), "gold shown on the common bar");
        Assert.That(scene_mainlobby.Instance.GetPageManager(PageName.Common).IsOpen, "the common bar opens with the main page");
    }

    [Test]
    public void MailButtonOpensTheMailPageWithTheMailboxAndBackReturnsToMain()
    {
        var lobby = Lobby();
        Tap(PageName.Main, "view/Layer_Depth_1/top/btn_p_post");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Mail && lobby.server_mailbox != null, 300), "mail page open with the mailbox");
        Assert.That(lobby.GetPageManager(PageName.Mail).IsOpen && !lobby.GetPageManager(PageName.Main).IsOpen);
        var mails = Find(PageName.Mail, "view/Layer_Depth_1/Middle/Mail_List/UIGrid").GetComponentsInChildren<MailManager>();
        Assert.That(mails.Length, Is.EqualTo(((Newtonsoft.Json.Linq.JArray)RunningGame.Game.Data["mailbox"]["list"]).Count), "one row a mail");
        Tap(PageName.Mail, "view/Layer_Depth_1/Top/btn_p_back");
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void CashPurchaseIsRefusedWhileTheStoreHasNotBeenPaid()
    {
        Lobby();
        long diamonds = (long)RunningGame.Game.Data["finance"]["diamond"];
        Assert.That(Singleton<IAPManager>.Instance.ProcessBuyingCashRequest(new Msg_PopupOpen_ShopBuying { productID = "dia_10" }), "the store took the request");
        Assert.That(RunningGame.RunUntil(() => PopupBase<PopupOk>.Instance.TEXT == Localization.Get("ui_948"), 300), "purchase failed popup");
        PopupBase<PopupOk>.Instance.Close();
        Assert.That((long)RunningGame.Game.Data["finance"]["diamond"], Is.EqualTo(diamonds));
    }

    [Test]
    public void OptionsOkSavesTheChangedVolumeAndCancelPutsItBack()
    {
        Lobby();
        var option = Object.FindObjectOfType<Popup_Option>().transform.Find("obj_p_view");
        var bgm = option.Find("slider_p_01").GetComponent<UISlider>();
        Tap(PageName.Main, "view/Layer_Depth_1/top/btn_p_option");
        Assert.That(RunningGame.RunUntil(() => option.gameObject.activeSelf, 100), "the options popup opens");
        float before = talnorio.Global.OptionManager.Instance.Volume_Bgm, changed = before > 0.5f ? 0.25f : 0.75f;
        bgm.value = changed;
        option.Find("btn_p_ok").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => !option.gameObject.activeSelf, 100), "OK closes it");
        Assert.That((float)JObject.Parse(PlayerPrefs.GetString("option_info"))["system"]["volume_bgm"], Is.EqualTo(changed), "saved in the player prefs");

        Tap(PageName.Main, "view/Layer_Depth_1/top/btn_p_option");
        Assert.That(RunningGame.RunUntil(() => option.gameObject.activeSelf, 100) && bgm.value == changed, "opens again on the saved value");
        bgm.value = before;
        Assert.That(talnorio.Global.OptionManager.Instance.Volume_Bgm, Is.EqualTo(before), "the slider takes effect at once");
        option.Find("btn_p_cancel").SendMessage("OnClick");
        Assert.That(RunningGame.RunUntil(() => !option.gameObject.activeSelf, 100) && talnorio.Global.OptionManager.Instance.Volume_Bgm == changed, "cancel puts back the value the popup opened with");
    }
}
