/*
 * Plays the mail page through taps and checks both the screen and the mailbox, finance and item
 * storage held in RunningGame.Game.Data. Open must come first in each test: it appends the test's
 * mails to the server's mailbox, sends the whole list as an update, waits for the lobby to fetch
 * the mailbox again, and then opens the page from the main page's post button. Mail builds those
 * mails with a sent time relative to the server clock, which Open turns into an absolute one. Row
 * and Title find a list row by its shown title, so every seeded title has to be unique in the
 * mailbox.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using talnorio.Mainlobby;
using UniRx;
using UnityEngine;

/// <summary>The mail page: the player's mailbox from the stand-in server, a mail's attachments received through its row's
/// button or every mail's at once through the page's receive-all button, paid by the server.</summary>
public class MailTests
{
    /// <summary>
    /// 86,400,000 is 24 × 60 × 60 × 1000, a day in milliseconds; sent and due times below are
    /// offsets in the same unit as current_server_time.
    /// </summary>
    const long Day = 86400000;

    [Test]
    public void MailButtonOpensTheMailPageWithTheMailboxAndBackReturnsToMain()
    {
        var lobby = RunningGame.MainPage();
        var page = Open();
        Assert.That(lobby.GetPageManager(PageName.Mail).IsOpen && !lobby.GetPageManager(PageName.Main).IsOpen);
        var box = RunningGame.Game.Data["mailbox"];
        // The same clock that Open adds the relative sent times to, so the visibility rule below
        // is judged against it.
        long now = (long)box["current_server_time"];
        // A row is expected unless the mail is unread (state 0), has a deadline, and sent_time +
        // read_due_time is already before now; e.g. a mail sent 2 days ago with a 1-day deadline
        // ends a day ago and gets no row.
        Assert.That(page.Find("view/Layer_Depth_1/Middle/Mail_List/UIGrid").GetComponentsInChildren<MailManager>().Length,
            Is.EqualTo(box["list"].Count(m => (long)m["state"] != 0 || (long)m["read_due_time"] == 0 || (long)m["sent_time"] + (long)m["read_due_time"] >= now)),
            "one row a mail, but an unread one past its time");
        RunningGame.Tap(page.Find("view/Layer_Depth_1/Top/btn_p_back"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Main, 300), "back to the main page");
    }

    [Test]
    public void AMailsReceiveButtonPaysItsAttachmentAndMarksItRead()
    {
        // Sent now with a 7-day deadline, so it is listed; the test expects type 1, idx 101, count
        // 70 to pay 70 gold.
        var page = Open(Mail("mail_test_gold", 1, 101, 70, 0, 7 * Day));
        long gold = (long)RunningGame.Game.Data["finance"]["gold"];
        var popup = page.Find("view/Layer_Depth_2/Popup_Mail/view");
        RunningGame.Tap(Row(page, "mail_test_gold").Find("btnReceiveReward"));
        // Waiting on the lobby's own server_finance as well as the popup means the client has seen
        // the payment before Game.Data is read below.
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf && scene_mainlobby.Instance.server_finance.gold == gold + 70, 300), "the popup opens and the gold comes in");
        var data = RunningGame.Game.Data;
        Assert.That((long)data["finance"]["gold"], Is.EqualTo(gold + 70), "paid on the server");
        Assert.That((long)data["mailbox"]["list"].Single(m => (string)m["title"] == "mail_test_gold")["state"], Is.EqualTo(1), "the mail read");
        Assert.That(popup.Find("SingleGet/RewardList/Grid/Pos0/PopupReward/labelAmount").GetComponent<UILabel>().text, Is.EqualTo("70"), "the attachment shown");
        // The row is looked up again on each check, and the null test covers the moments when the
        // list holds no row with that title.
        Assert.That(RunningGame.RunUntil(() => Row(page, "mail_test_gold") != null && Row(page, "mail_test_gold").Find("objDeActive").gameObject.activeSelf, 300), "the list shows it read");
        RunningGame.Tap(popup.Find("btn_p_ok"));
        Assert.That(popup.gameObject.activeSelf, Is.False, "OK closes the popup");

        // A read mail's info button reads it again: nothing more is paid.
        RunningGame.Tap(Row(page, "mail_test_gold").Find("btnMoreInfo"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf, 300), "the popup opens");
        // The condition never holds, so the game just runs for the full span; any late second
        // payment would land before the comparison.
        RunningGame.RunUntil(() => false, 30);
        // The whole finance object is compared with the one read after the first payment, so a
        // change in any currency fails.
        Assert.That(JToken.DeepEquals(RunningGame.Game.Data["finance"], data["finance"]), "nothing paid again");
        RunningGame.Tap(popup.Find("btn_p_ok"));
    }

    [Test]
    public void ReceiveAllPaysEveryUnreadMailButOnePastItsTime()
    {
        // The item mail has no deadline; the other, sent 2 days ago with a 1-day deadline, ended a
        // day ago, so it is neither listed nor paid.
        var page = Open(Mail("mail_test_item", 2, 110017, 3, 0, 0), Mail("mail_test_expired", 1, 102, 50, 2 * Day, Day));
        var before = RunningGame.Game.Data;
        var popup = page.Find("view/Layer_Depth_2/Popup_Mail/view");
        Assert.That(page.Find("view/Layer_Depth_1/Middle/Mail_List/UIGrid").GetComponentsInChildren<MailManager>().Any(r => Title(r) == "mail_test_expired"), Is.False, "a mail past its time not listed");
        RunningGame.Tap(page.Find("view/Layer_Depth_1/Bottom/btn_p_fullget"));
        Assert.That(RunningGame.RunUntil(() => popup.gameObject.activeSelf && popup.Find("FullGet").gameObject.activeSelf, 300), "the receive-all popup opens");
        Assert.That(popup.Find("FullGet/RewardList/Grid").GetComponentsInChildren<UILabel>().Any(l => l.name == "labelAmount" && l.text == "3"), "the attachments shown");
        // The lock button showing in place of receive-all is taken as the sign that nothing unread
        // and receivable is left.
        Assert.That(RunningGame.RunUntil(() => page.Find("view/Layer_Depth_1/Bottom/btn_p_getlock").gameObject.activeSelf, 300), "nothing left to receive");
        var data = RunningGame.Game.Data;
        var mails = data["mailbox"]["list"];
        Assert.That(mails.Where(m => (string)m["title"] != "mail_test_expired").All(m => (long)m["state"] == 1), "every other mail read");
        Assert.That((long)mails.Single(m => (string)m["title"] == "mail_test_expired")["state"], Is.EqualTo(0), "the one past its time still unread");
        Assert.That(Held(data, 110017), Is.EqualTo(Held(before, 110017) + 3), "the item paid into storage");
        // Diamonds unchanged stand for the expired mail's 50 of idx 102 staying unpaid.
        Assert.That((long)data["finance"]["diamond"], Is.EqualTo((long)before["finance"]["diamond"]), "nothing paid for the mail past its time");
        Assert.That((long)data["note"]["news"]["mailbox"], Is.EqualTo(0), "no new mail noted");
        RunningGame.Tap(popup.Find("btn_p_ok"));
    }

    // A new unread mail sent the given time ago with its read deadline (0: none) and one attachment.
    static JObject Mail(string title, long type, long idx, long count, long ago, long due)
    {
        // sent_time holds minus the age here; Open replaces it with current_server_time plus that
        // value, so 0 means sent at the server's now.
        return new JObject { { "state", 0 }, { "title", title }, { "sent_time", -ago }, { "read_time", 0 }, { "read_due_time", due }, { "delete_due_time", 0 },
            { "contents", new JObject { { "type", 0 }, { "selected_idx", 0 }, { "idx", 0 }, { "text", title } } },
            { "items", new JArray(new JObject { { "type", type }, { "idx", idx }, { "count", count } }) } };
    }

    // The mails put into the player's mailbox on the server, the mailbox read again and the mail page opened from the main page.
    static Transform Open(params JObject[] mails)
    {
        var lobby = RunningGame.MainPage();
        var box = RunningGame.Game.Data["mailbox"];
        var list = (JArray)box["list"];
        // The highest uid already in the mailbox, or 0 on an empty one; each new mail takes the
        // next number, e.g. uids 3 and 7 give the new mails 8 and 9.
        long uid = list.Select(m => (long)m["uid"]).DefaultIfEmpty(0).Max();
        foreach (var m in mails)
        {
            m["uid"] = ++uid;
            m["sent_time"] = (long)box["current_server_time"] + (long)m["sent_time"];
            list.Add(m);
        }
        bool sent = false;
        // The full list, old mails included, is sent as an Update; the flag flips when the
        // observable emits.
        arpeggio.net.Connector.instance.queryGameData(new JObject { { "mailbox", new JObject { { "list", list } } } }.ToString(), arpeggio.net.Connector.QueryCmd.Update).Subscribe(_ => sent = true);
        Assert.That(RunningGame.RunUntil(() => sent, 300), "mail sent");
        // The lobby is made to read the mailbox again; the wait ends once its list is as long as
        // the one sent.
        lobby.packetManager.Mail_Request_Serverdata();
        Assert.That(RunningGame.RunUntil(() => lobby.server_mailbox.list.Count == list.Count, 300), "the mailbox read again");
        RunningGame.Tap(lobby.GetPageManager(PageName.Main).transform.Find("view/Layer_Depth_1/top/btn_p_post"));
        Assert.That(RunningGame.RunUntil(() => lobby.NowPage == PageName.Mail, 300), "mail page open");
        return lobby.GetPageManager(PageName.Mail).transform;
    }

    static string Title(MailManager row) { return row.transform.Find("labelTitle").GetComponent<UILabel>().text; }

    static Transform Row(Transform page, string title)
    {
        // FirstOrDefault picks the first row whose label matches and gives null when none does,
        // which Row passes on as null.
        var row = page.Find("view/Layer_Depth_1/Middle/Mail_List/UIGrid").GetComponentsInChildren<MailManager>().FirstOrDefault(r => Title(r) == title);
        return row == null ? null : row.transform;
    }

    static long Held(JObject data, long idx)
    {
        // Every section of item_storage that has a "list" array is searched; other sections are
        // skipped, and the counts of entries with this idx are summed, 0 if there are none.
        return ((JObject)data["item_storage"]).Properties().Select(p => p.Value["list"] as JArray).Where(l => l != null).SelectMany(l => l).Where(i => (long)i["idx"] == idx).Sum(i => (long)i["count"]);
    }
}
