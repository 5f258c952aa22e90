/*
 * Shows a result panel after a ship's breakthrough count rises, with a base view and a detail view
 * switched by animation clips. Init wires three buttons to publish messages on
 * MessageBroker.Default and subscribes to four message types, so the buttons, the Update keys and
 * any other publisher drive the panel the same way. MsgOpen copies its payload into fields,
 * activates the object, plays the open clip and calls Refresh. Refresh fills the base view from
 * table lookups and fills the detail view by comparing the old ability snapshot with the current
 * total ability. MsgClose plays the close clip for the view that is showing and deactivates the
 * object once that clip ends. Init must run before any message is published.
 */
using talnorio.Battle;
using talnorio.Global.Util;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{
public class ControllerBreakThroughResult : MonoBehaviour
{
  

    /// <summary>
    /// Payload that opens the panel; its fields are copied into the component's own fields before
    /// Refresh reads them. oldShipability and oldRequireNono supply the "from" values of the detail
    /// view, and onCloseEvent runs after the close clip finishes.
    /// </summary>
    public class MsgOpen
    {
        public int level;
        public int oldBreakThrough;
        public int newBreakThrough;
        public  int crewCnt;
        public long ship_idx;
        public long uid;
        public int oldRequireNono;

	    public  DefaultAbility oldShipability;
        public Action onCloseEvent;
    }

    public class MsgBaseToDetail
    {
    }

    public class MsgDetailToBase
    {
    }

    public class MsgClose
    {
    }


    /// <summary>
    /// Clip names on the View child's Animation: open on the base view, base to detail, detail to
    /// base, and one close clip for each view, so closing plays from whichever view is showing.
    /// </summary>
    private const string NAME_OPEN_BASE = "CharBreak_Result00";
    private const string NAME_BASE_TO_DETAIL = "CharBreak_Result01";
    private const string NAME_DETAIL_TO_BASE = "CharBreak_Result02";
    private const string NAME_CLOSE_ON_BASE = "CharBreak_Result03";
    private const string NAME_CLOSE_ON_DETAIL = "CharBreak_Result04";
    long level;
    int oldBreakThrough;
    int newBreakThrough;
    long ship_idx;
    long uid;
    int crewCnt;
    public int oldRequireNono;
    public	DefaultAbility oldShipability;
    /// <summary>
    /// Tracks which view the last transition left showing; MsgClose reads it to pick the close
    /// clip, and MsgOpen resets it to true.
    /// </summary>
    bool isBaseView = true;
    /// <summary>
    /// Pending deactivation from the last MsgClose; MsgOpen disposes it so that a close still in
    /// progress cannot run onCloseEvent or hide the reopened panel.
    /// </summary>
    IDisposable closeTimer;

    Animation compAnim;

    /// <summary>
    /// Looked up by name on every access, so a child named View must exist whenever Init or
    /// ButtonSetting runs.
    /// </summary>
    Transform View
    {
        get { return this.transform.Find("View"); }
    }

    UIButton btnMoreOK;
    UIButton btnLearnMore;
    UIButton btnLearnMoreCancel;
    [SerializeField]
    UITexture Tex_Char;
    [SerializeField]
    UILabel Label_Level;
    [SerializeField]
    UILabel Label_ShipName;
    [SerializeField]
    UILabel Label_MentaModelName;
    [SerializeField]
    UILabel Label_OldLevel;
    [SerializeField]
    UILabel Label_ExpandedLevel;
    [SerializeField]
    UILabel Label_OldCrewSlot;
    [SerializeField]
    UILabel Label_ExpandedCrewSlot;

    [SerializeField]
    UILabel Label_CharType;
    [SerializeField]
    UILabel Label_BreakThroughCount;
    [SerializeField]
    UILabel Label_CrewCount;
    [SerializeField]
    GameObject Obj_CanSkillUpgrade;

    [SerializeField]
    UILabel Label_Atk_Autocannon_from;
    [SerializeField]
    UILabel Label_Atk_Autocannon_to;
    [SerializeField]
    UILabel Label_Atk_Autocannon_delta;
    [SerializeField]
    UILabel Label_Def_Autocannon_from;
    [SerializeField]
    UILabel Label_Def_Autocannon_to;
    [SerializeField]
    UILabel Label_Def_Autocannon_delta;

    [SerializeField]
    UILabel Label_Atk_Missile_from;
    [SerializeField]
    UILabel Label_Atk_Missile_to;
    [SerializeField]
    UILabel Label_Atk_Missile_delta;
    [SerializeField]
    UILabel Label_Def_Missile_from;
    [SerializeField]
    UILabel Label_Def_Missile_to;
    [SerializeField]
    UILabel Label_Def_Missile_delta;

    [SerializeField]
    UILabel Label_Atk_Torpedo_from;
    [SerializeField]
    UILabel Label_Atk_Torpedo_to;
    [SerializeField]
    UILabel Label_Atk_Torpedo_delta;
    [SerializeField]
    UILabel Label_Def_Torpedo_from;
    [SerializeField]
    UILabel Label_Def_Torpedo_to;
    [SerializeField]
    UILabel Label_Def_Torpedo_delta;

    [SerializeField]
    UILabel Label_Atk_Cannon_from;
    [SerializeField]
    UILabel Label_Atk_Cannon_to;
    [SerializeField]
    UILabel Label_Atk_Cannon_delta;
    [SerializeField]
    UILabel Label_Def_Cannon_from;
    [SerializeField]
    UILabel Label_Def_Cannon_to;
    [SerializeField]
    UILabel Label_Def_Cannon_delta;

    [SerializeField]
    UILabel Label_Atk_Laser_from;
    [SerializeField]
    UILabel Label_Atk_Laser_to;
    [SerializeField]
    UILabel Label_Atk_Laser_delta;
    [SerializeField]
    UILabel Label_Def_Laser_from;
    [SerializeField]
    UILabel Label_Def_Laser_to;
    [SerializeField]
    UILabel Label_Def_Laser_delta;

    [SerializeField]
    UILabel Label_ThreatLeve_from;
    [SerializeField]
    UILabel Label_ThreatLeve_to;
    [SerializeField]
    UILabel Label_ThreatLeve_delta;
    [SerializeField]
    UILabel Label_Typeability_from;
    [SerializeField]
    UILabel Label_Typeability_to;
    [SerializeField]
    UILabel Label_Typeability_delta;
    [SerializeField]
    UILabel Label_Hidingpower_from;
    [SerializeField]
    UILabel Label_Hidingpower_to;
    [SerializeField]
    UILabel Label_Hidingpower_delta;
    [SerializeField]
    UILabel Label_Speed_from;
    [SerializeField]
    UILabel Label_Speed_to;
    [SerializeField]
    UILabel Label_Speed_delta;

    [SerializeField]
    UILabel Label_MathAbility_from;
    [SerializeField]
    UILabel Label_MathAbility_to;
    [SerializeField]
    UILabel Label_MathAbility_delta;
    [SerializeField]
    UILabel Label_Nano_from;
    [SerializeField]
    UILabel Label_Nano_to;
    [SerializeField]
    UILabel Label_Nano_delta;
    [SerializeField]
    UILabel Label_luck_from;
    [SerializeField]
    UILabel Label_luck_to;
    [SerializeField]
    UILabel Label_luck_delta;
    [SerializeField]
    UILabel Label_Repair_from;
    [SerializeField]
    UILabel Label_Repair_to;
    [SerializeField]
    UILabel Label_Repair_delta;

    [SerializeField]
    UILabel Label_Accuracy_from;
    [SerializeField]
    UILabel Label_Accuracy_to;
    [SerializeField]
    UILabel Label_Accuracy_delta;
    [SerializeField]
    UILabel Label_Evasion_from;
    [SerializeField]
    UILabel Label_Evasion_to;
    [SerializeField]
    UILabel Label_Evasion_delta;
    [SerializeField]
    UILabel Label_Torque_from;
    [SerializeField]
    UILabel Label_Torque_to;
    [SerializeField]
    UILabel Label_Torque_delta;
    

    /// <summary>
    /// Taken from the latest MsgOpen, replacing any earlier callback; the close timer calls it just
    /// before the object is deactivated.
    /// </summary>
    public Action onCloseEvent;
    // Use this for initialization
    public void Init()
    {
        // Buttons are wired before the subscriptions, and every handler below needs compAnim.
        ButtonSetting();

        compAnim = View.GetComponent<Animation>();

        // These subscriptions end when the component is destroyed, not when it is deactivated, so
        // they still receive MsgOpen after the last line of Init has hidden the object.
        MessageBroker.Default.Receive<MsgOpen>().Subscribe(_x =>
        {
            level = _x.level;
            uid = _x.uid;
            ship_idx = _x.ship_idx;
            oldBreakThrough = _x.oldBreakThrough;
            newBreakThrough = _x.newBreakThrough;
            crewCnt = _x.crewCnt;
		    oldRequireNono  = _x.oldRequireNono;
	        oldShipability = _x.oldShipability;
            onCloseEvent = _x.onCloseEvent;

            // Cancels a close timer that has not fired yet; without this, reopening during a close
            // clip would be followed by the timer hiding the new panel.
            if (closeTimer != null)
                closeTimer.Dispose();

            isBaseView = true;
            this.gameObject.SetActive(true);

            // WrapMode.Once makes each clip play a single time instead of looping.
            compAnim[NAME_OPEN_BASE].wrapMode = WrapMode.Once;
            compAnim.Play(NAME_OPEN_BASE);

            // Both views are filled at open, so later base/detail transitions only play clips and
            // run no queries.
            Refresh();
        }).AddTo(this);


        MessageBroker.Default.Receive<MsgBaseToDetail>().Subscribe(_x =>
        {
            compAnim[NAME_BASE_TO_DETAIL].wrapMode = WrapMode.Once;
            compAnim.Play(NAME_BASE_TO_DETAIL);
            // isBaseView changes as soon as the transition starts, not when the clip ends.
            isBaseView = false;
        }).AddTo(this);


        MessageBroker.Default.Receive<MsgDetailToBase>().Subscribe(_x =>
        {
            compAnim[NAME_DETAIL_TO_BASE].wrapMode = WrapMode.Once;
            compAnim.Play(NAME_DETAIL_TO_BASE);
            isBaseView = true;
        }).AddTo(this);


        MessageBroker.Default.Receive<MsgClose>().Subscribe(_x =>
        {
            string name = NAME_CLOSE_ON_BASE;
            if (isBaseView == false)
                name = NAME_CLOSE_ON_DETAIL;
            compAnim[name].wrapMode = WrapMode.Once;
            compAnim.Play(name);

            // The clip length in seconds sets the timer delay; for example, a 0.5 s close clip
            // deactivates the object 0.5 s after MsgClose.
            float length = compAnim[name].length;

            // The object is deactivated only after the close clip has had time to play. This timer
            // is added to the component and cancelled by the next open, so it cannot hide a new view.
            closeTimer = Observable.Timer(TimeSpan.FromSeconds(length)).Subscribe(_xx =>
            {
                if(onCloseEvent != null)
                    onCloseEvent();
                this.gameObject.SetActive(false);
            }).AddTo(this);
        }).AddTo(this);

        // Starts hidden; only MsgOpen activates the object.
        this.gameObject.SetActive(false);
    }

    void ButtonSetting()
    {
        this.btnMoreOK = View.Find("btn_MoreOK").GetComponent<UIButton>();
        this.btnLearnMore = View.Find("btn_Learnmore").GetComponent<UIButton>();
        this.btnLearnMoreCancel = View.Find("btn_Learnmore_Cancel").GetComponent<UIButton>();


        // ThrottleFirst passes the first click and drops any further click within one second, so a
        // double tap publishes one message.
        btnMoreOK.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgClose() { });
        });

        btnLearnMore.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgBaseToDetail());
        });


        btnLearnMoreCancel.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgDetailToBase());
        });
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Keyboard shortcuts publish the same messages as the buttons. Key 1 opens with a fixed
        // uid, ship index, breakthrough 0 to 1, level 11 and 7 crew, but sets no oldShipability or
        // oldRequireNono. Q and A switch views, and Z closes.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgOpen() 
            {
                uid = 1818,
                ship_idx = 12007,
                oldBreakThrough = 0,
                newBreakThrough = 1,
                level = 11,
                crewCnt = 7,
                onCloseEvent = () => 
                {
                }
            });
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgBaseToDetail());
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgDetailToBase());
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgClose());
        }
    }

    /// <summary>
    /// Returns the largest of the ship's four skill research counts from its ship_info row, or 0 if
    /// the query fills no values; for example, counts 2, 5, 0, 3 give 5.
    /// </summary>
    int GetHighestResearchCount(long shipIdx)
    {
        int ret = 0;

        List<int> data = new List<int>();

        string q = "select skill01_research_count, skill02_research_count, special_skill_research_count, passive_skill_research_count from ship_info where idx = '" + shipIdx + "'";
        SQLMainLobbyQuery.GetSQLData(q, ref data);
        for (int i = 0; i < data.Count; ++i)
        {
            int e = data[i];

            if (ret < e)
                ret = e;
        }

        return ret;
    }

    /// <summary>
    /// True when the new breakthrough count does not exceed the highest research count. For
    /// example, a maximum of 5 with breakthrough 1 shows the upgrade marker, while a maximum of 0
    /// only passes breakthrough 0.
    /// </summary>
    bool IsCanSkillUpgrade(long shipIdx, int newbreakthrough)
    {
        int research_max_level = GetHighestResearchCount(shipIdx);

        return newbreakthrough <= research_max_level;
    }

    void RefreshBaseView()
    {
        // Each ship_info column is read by the ship index in a separate query; MM_model_2d gives
        // the resource path the character texture is loaded from.
        string q = SelectQR.QRFirst_string("MM_model_2d", "ship_info", "idx=" + ship_idx);
        Tex_Char.mainTexture = ResMgr.Instance.Refrence<Texture>(q);


        Label_Level.text = level.ToString();

        string q1 = SelectQR.QRFirst_string("ship_name", "ship_info", "idx=" + ship_idx);
        Label_ShipName.text = Localization.Get(q1, true);

        // The mental model code from ship_info is looked up in MM_text, in the column named by the
        // current Localization.language.
        string q2 = SelectQR.QRFirst_string("mentalmodel_name", "ship_info", "idx=" + ship_idx);
        Label_MentaModelName.text = SelectQR.QRFirst_string(Localization.language, "MM_text", string.Format("code='{0}'", q2));

        string q3 = SelectQR.QRFirst_string("class", "ship_info", "idx=" + ship_idx);
        Label_CharType.text = q3;

        Label_BreakThroughCount.text = newBreakThrough.ToString(); 
        Label_CrewCount.text = crewCnt.ToString();


        bool b1 = IsCanSkillUpgrade(ship_idx, newBreakThrough);
        Obj_CanSkillUpgrade.SetActive(b1);


        // With no earlier breakthrough, the "before" level cap and crew slots come from the global
        // common_info values; otherwise they come from the ship_breakthrough_augment row for the
        // old count.
        if (oldBreakThrough == 0)
        {
            int oldLevel = SelectQR.QRFirst_int("value", "common_info", "title =" + "'character_level_limit'");
            Label_OldLevel.text = oldLevel.ToString();

            int oldCrewSlotCount = SelectQR.QRFirst_int("value", "common_info", "title =" + "'crew_slot_count'");
            Label_OldCrewSlot.text = oldCrewSlotCount.ToString();
        }
        else
        {
            int oldLevel = SelectQR.QRFirst_int("expanded_level", "ship_breakthrough_augment", string.Format("ship_idx={0} and breakthrough_count={1}", ship_idx, oldBreakThrough));
            Label_OldLevel.text = oldLevel.ToString();

            int oldCrewSlotCount = SelectQR.QRFirst_int("expanded_crew_slot", "ship_breakthrough_augment", string.Format("ship_idx={0} and breakthrough_count={1}", ship_idx, oldBreakThrough));
            Label_OldCrewSlot.text = oldCrewSlotCount.ToString();
        }

        // The "after" values always come from the ship_breakthrough_augment row for the new count,
        // for example ship 12007 with breakthrough 1.
        int newLevel = SelectQR.QRFirst_int("expanded_level", "ship_breakthrough_augment", string.Format("ship_idx={0} and breakthrough_count={1}", ship_idx, newBreakThrough));
        Label_ExpandedLevel.text = newLevel.ToString();

        int newCrewSlotCount = SelectQR.QRFirst_int("expanded_crew_slot", "ship_breakthrough_augment", string.Format("ship_idx={0} and breakthrough_count={1}", ship_idx, newBreakThrough));
        Label_ExpandedCrewSlot.text = newCrewSlotCount.ToString();
    }







    /// <summary>
    /// Holds one stat row. SetText reads GetFinalValue for its column at level - 1, once for the
    /// old and once for the new breakthrough count, and writes both values and their difference to
    /// its three labels.
    /// </summary>
    class FromToDelta
    {
        /// <summary>
        /// Static, so every instance shares the values RefreshDetailView set last.
        /// </summary>
        public static int level;
        public static int oldBreakThrough;
        public static int newBreakThrough;
        public static long ship_idx;

        public string colName;
        public UILabel fromLabel;
        public UILabel toLabel;
        public UILabel deltaLabel;

        public void SetText()
        {
            // level - 1 is the value passed; with level 11, both lookups use 10.
            int a = talnorio.Battle.SelectQR.GetFinalValue(ship_idx, colName, level - 1, oldBreakThrough);
            int b = talnorio.Battle.SelectQR.GetFinalValue(ship_idx, colName, level - 1, newBreakThrough);
            int delta = b - a;

            fromLabel.text = a.ToString();
            toLabel.text = b.ToString();
            deltaLabel.text = "[+" + delta.ToString() + "]";
        }
    }

    List<FromToDelta> datas = new List<FromToDelta>();


    void RefreshDetailView()
    {
        // Sets the shared statics of FromToDelta from this panel's fields; level is narrowed from
        // long to int.
        FromToDelta.ship_idx = this.ship_idx;
        FromToDelta.level = ((int)level);
        FromToDelta.oldBreakThrough = oldBreakThrough;
        FromToDelta.newBreakThrough = newBreakThrough;



	    // stats after breaking through
	    DefaultAbility newShipability = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(uid);
        


        // The "to" values are the ship's total ability at refresh time, so the difference shows
        // the breakthrough's gain only if oldShipability was taken before that gain was applied.
        // Each row writes old, new and "[+" difference "]"; for example, 120 and 150 give "[+30]",
        // and a drop of 3 gives "[+-3]".
        Label_Atk_Autocannon_from.text = oldShipability.durability.ToString();
        Label_Atk_Autocannon_to.text = newShipability.durability.ToString();
        Label_Atk_Autocannon_delta.text = "[+" + (newShipability.durability - oldShipability.durability).ToString() + "]";

        Label_Def_Autocannon_from.text = oldShipability.attack_cannon.ToString();
        Label_Def_Autocannon_to.text = newShipability.attack_cannon.ToString();
        Label_Def_Autocannon_delta.text = "[+" + (newShipability.attack_cannon - oldShipability.attack_cannon).ToString() + "]";

        Label_Atk_Cannon_from.text = oldShipability.attack_laser.ToString();
        Label_Atk_Cannon_to.text = newShipability.attack_laser.ToString();
        Label_Atk_Cannon_delta.text = "[+" + (newShipability.attack_laser - oldShipability.attack_laser).ToString() + "]";

        Label_Def_Cannon_from.text = oldShipability.attack_torpedo.ToString();
        Label_Def_Cannon_to.text = newShipability.attack_torpedo.ToString();
        Label_Def_Cannon_delta.text = "[+" + (newShipability.attack_torpedo - oldShipability.attack_torpedo).ToString() + "]";

        Label_Atk_Laser_from.text = oldShipability.attack_missile.ToString();
        Label_Atk_Laser_to.text = newShipability.attack_missile.ToString();
        Label_Atk_Laser_delta.text = "[+" + (newShipability.attack_missile - oldShipability.attack_missile).ToString() + "]";

        Label_Def_Laser_from.text = oldShipability.operation.ToString();
        Label_Def_Laser_to.text = newShipability.operation.ToString();
        Label_Def_Laser_delta.text = "[+" + (newShipability.operation - oldShipability.operation).ToString() + "]";

        Label_Atk_Missile_from.text = oldShipability.avoid.ToString();
        Label_Atk_Missile_to.text = newShipability.avoid.ToString();
        Label_Atk_Missile_delta.text = "[+" + (newShipability.avoid - oldShipability.avoid).ToString() + "]";


        // The nano requirement compares the oldRequireNono passed in MsgOpen with the current
        // value queried by ship index and uid.
        int curRequireNano = SQLMainLobbyQuery.GetRequireNano(ship_idx, uid);
        Label_Def_Missile_from.text = oldRequireNono.ToString();
        Label_Def_Missile_to.text = curRequireNano.ToString();
        Label_Def_Missile_delta.text = "[+" + (curRequireNano - oldRequireNono).ToString() + "]";
    }

    void Refresh()
    {
        // Base view first, then detail; each reads the fields that MsgOpen set.
        RefreshBaseView();
        RefreshDetailView();
    }

    void OnClick_Reinforce()
    {
    }
}
}
