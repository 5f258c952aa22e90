/*
 * Animates a post-battle experience gauge for the GameObject it sits on. MsgInit and MsgRun are
 * accepted only when their owner object is this one. MsgInit sets the starting fill and the
 * gained-experience label, and MsgRun starts CoExpEasing. That coroutine asks ProduceMsgQ2 for one
 * slide segment per level crossed and tweens each with iTween, waiting for the tonext callback.
 * After each segment it publishes MsgLevelUp and may play the level-up effect or show the
 * max-level label. At the end it publishes MsgLevelUpEnd with the total gained, or 0 when the
 * delta label is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using talnorio.Global.Util;

namespace talnorio.Battle.UI
{
    //バトル終了後
    public class ControllerExpBar : MonoBehaviour
    {
        UISlider uiSlider;

        public class MsgLevelUp //レベルアップ
        {
            public GameObject obj;
            public int currLevel;
        }

        public class MsgLevelUpEnd //レベルアップ終了
        {
            public GameObject obj;
            public long totExp; // 全体で増減した経験値
        }

        public class MsgInit //初期化
        {
            public GameObject ownObj;
            public long exp; // 経験値差
            public float slideValue; // スライドバーのヴァリュー差
        }

        public class MsgRun // 起動
        {
            public GameObject ownObj;

            /// このアニメーションがユーザの経験値管理なのか
            public bool isUser;

            public int oldLevel; // 旧レベル
            public int newLevel; // 新レベル
            public long oldExp; // 旧経験値
            public long newExp; // 新経験値
            public float speed; //スピード
            public int MaxLevel; // メンタルモデルの最大警戒
        }

        // レベルアップエフェクト
        [SerializeField]
        private string levelUpFXPath = string.Empty;

        public UILabel expDelta; // 差分

        private GameObject levelUpFX;

        private long totalExp; // 総獲得経験値

        private bool isMaxLevel;

        // Use this for initialization
        void Awake()
        {
            uiSlider = this.GetComponent<UISlider>();

            // The effect is copied from the resource at levelUpFXPath and parked, hidden, under
            // this gauge with an identity local transform, ready for CoWaitEnd.
            levelUpFX = (GameObject)Singleton<ResMgr>.Instance.Copy(levelUpFXPath, typeof(GameObject));

            if (levelUpFX != null)
            {
                levelUpFX.transform.parent = this.transform;
                levelUpFX.transform.localPosition = Vector3.zero;
                levelUpFX.transform.localRotation = Quaternion.identity;
                levelUpFX.transform.localScale = Vector3.one;
                levelUpFX.gameObject.SetActive(false);
            }

            //経験値初期化
            MessageBroker.Default.Receive<MsgInit>()
                .TakeUntilDestroy(this)
                .Where(_x => this.gameObject == _x.ownObj)
                .Subscribe(_x =>
                {
                    //受け取る

                    Init(_x);
                });

            //スライド実行開始
            MessageBroker.Default.Receive<MsgRun>()
                .TakeUntilDestroy(this)
                .Where(_x => this.gameObject == _x.ownObj)
                .Subscribe(_x =>
                {
                    //受け取る
                    Launch(_x);
                });
        }

        // Use this for initialization
        void Start()
        {

        }

        //----------------
        //初期化
        //----------------
        private void Init(MsgInit msg)
        {
            uiSlider.value = msg.slideValue;

            // A zero delta hides the label's parent instead of showing 0.
            if (msg.exp == 0)
            {
                expDelta.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                expDelta.transform.parent.gameObject.SetActive(true);
                expDelta.text = msg.exp.ToString();
            }
        }

        //----------------
        //CoExpEasing完了後
        //----------------
        private void ShowLevelUPFX()
        {
            if (levelUpFX != null)
            {
                StartCoroutine(CoWaitEnd(levelUpFX));
            }

            MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound { fileName = "GaugeUpEffect" });
        }

        //--------------------------
        // エフェクトを表示
        //--------------------------
        IEnumerator CoWaitEnd(GameObject obj)
        {
            if (levelUpFX == null) yield break;

            // Shows the effect, plays its particle system including children, and waits frame by
            // frame until no particles remain before hiding it again.
            levelUpFX.SetActive(true);

            ParticleSystem ps = levelUpFX.GetComponent<ParticleSystem>();
            {
                ps.Play(true);

                while (ps.IsAlive(true))
                {
                    yield return null;
                }
            }

            levelUpFX.SetActive(false);
        }

        //--------------------------
        // スライド２開始
        //--------------------------
        void Launch(MsgRun r)
        {
            StartCoroutine(CoExpEasing(r)); // スライドショー開始
        }

        //----------------
        //最大経験値取得
        //----------------
        public static long GetDeltaExpMax(bool isUser, int currLv)
        {
            // Experience within one level is the difference of two cumulative thresholds: if level
            // 1 needs 100 and level 2 needs 250 in total, level 2 spans 150. For level 1 the lower
            // threshold is 0, because levels below 1 return 0.
            return GetAbsoulteExpMax(isUser, currLv) - GetAbsoulteExpMax(isUser, currLv - 1);
        }

        private static long GetAbsoulteExpMax(bool isUser, int currLv)
        {
            if (currLv < 1) return 0;

            // Starts at 0 and is filled from the user query or the mental-model query, depending
            // on isUser.
            long val = 0;
            if (isUser)
            {
                SQLQuery.GetUserExpMax(currLv, out val);
            }
            else
            {
                SQLQuery.GetMentalModelExpMinMax(currLv, out val);
            }

            return val;
        }

        /// <summary>
        /// Set by tonext, which iTween calls by name on completion; CoExpEasing clears the flag
        /// before each tween and waits until it turns true.
        /// </summary>
        bool isNext = false;
        void tonext()
        {
            isNext = true;
        }

        public struct MsgSlide
        {
            public float begin;
            public float end;
            public int currLevel;
        }

        /// <summary>
        /// Turns a MsgRun into gauge segments, each holding a begin and end fill fraction for one
        /// level; experience values here count within a level, not cumulatively.
        /// </summary>
        void ProduceMsgQ2(out Queue<MsgSlide> msgQ, MsgRun r)
        {
            msgQ = new Queue<MsgSlide>();
            long expMax = 0;
            int tmpLevel = 0;

            if (r.oldLevel == r.newLevel)//レベルが同じ
            {
                tmpLevel = r.oldLevel;
                expMax = GetDeltaExpMax(r.isUser, tmpLevel);

                // With a negative span the level is treated as full at oldExp and newExp is forced
                // equal to it, giving a 1→1 segment; because r is a shared object, GetTotalExp
                // later sees the changed newExp and reports 0.
                if (expMax < 0)
                {
                    expMax = r.oldExp;
                    r.newExp = r.oldExp;
                }

                msgQ.Enqueue(new MsgSlide
                {
                    currLevel = tmpLevel,
                    begin = (float)r.oldExp / (float)expMax,
                    end = (float)r.newExp / (float)expMax
                });
            }
            else
            {
                long oldExp = r.oldExp;

                // Example: old level 3 at 50 exp with span 200, level 4 span 250, new level 5: the
                // segments are 0.25→1 for level 3 and 0→1 for level 4, because oldExp is zeroed
                // after the first pass.
                for (int i = r.oldLevel; i < r.newLevel; i++)
                {

                    tmpLevel = i;
                    expMax = GetDeltaExpMax(r.isUser, tmpLevel);

                    msgQ.Enqueue(new MsgSlide
                    {
                        currLevel = tmpLevel,
                        begin = (float)oldExp / (float)expMax,
                        end = 1.0f
                    });

                    oldExp = 0;
                }

                expMax = GetDeltaExpMax(r.isUser, r.newLevel);

                float beginA = 0.0f;
                float endA = (float)r.newExp;
                // When the new level's cumulative threshold is 0, the last segment just fills 0→1
                // with the span forced to 1; otherwise it ends at newExp over the level's span,
                // e.g. 30/300 = 0.1.
                if (GetAbsoulteExpMax(r.isUser, r.newLevel) == 0) // 最大まで経験値を撒いていたら終了まで出さない
                {
                    // 最大経験値が0になった時は、ゲージを満タンにして終了させる
                    beginA = 0.0f;
                    endA = 1.0f;
                    expMax = 1;
                }
                else
                {
                    endA = (float)r.newExp;
                }

                msgQ.Enqueue(new MsgSlide
                {
                    currLevel = r.newLevel,
                    begin = beginA / expMax,
                    end = endA / expMax
                });
            }


        }


        #region 数値変化スライド
        IEnumerator CoExpEasing(MsgRun r)
        {
            Queue<MsgSlide> msgQ = null;
            ProduceMsgQ2(out msgQ, r);

            while (msgQ.Count > 0)
            {
                MsgSlide item = msgQ.Dequeue();

                isNext = false;

                // Uses speed instead of a fixed time; onupdate passes each interpolated value to
                // UpdateSlideF.
                iTween.ValueTo(this.gameObject, iTween.Hash
                (
                    "speed", r.speed,
                    "easetype", iTween.EaseType.linear,
                    "from", item.begin,
                    "to", item.end,
                    "onupdate", "UpdateSlideF",
                    "oncomplete", "tonext"
                ));

                while (!isNext) yield return null;

                // Published after every segment with that segment's level, even when the segment
                // did not reach full.
                var msg = new MsgLevelUp
                {
                    obj = this.gameObject,
                    currLevel = item.currLevel
                };
                MessageBroker.Default.Publish(msg);

                //めたもで
                int tmpLv = item.currLevel + 1;
                // 最大を超えたら 最大値
                int tmpLv2 = r.MaxLevel <= tmpLv ? r.MaxLevel : tmpLv;

                // On the last segment, a non-user gauge at MaxLevel shows the max label instead;
                // otherwise the effect plays only if the bar ended full. Earlier forward segments
                // play it when they end full or start from 0. In the 3→5 example, 0.25→1 and 0→1
                // each play it, but the final 0→0.1 does not.
                if (msgQ.Count == 0)
                {
                    bool isMax = item.currLevel == r.MaxLevel;
                    if (isMax && !r.isUser)
                    {
                        ShowMaxLevel(r.MaxLevel);
                    }
                    else if (item.end >= 1.0f)
                    {
                        ShowLevelUPFX();
                    }
                }
                else if (item.begin < item.end) //レベル上がり or レベルもと
                {
                    if (item.end >= 1.0f || item.begin == 0.0f)
                    {
                        ShowLevelUPFX();
                    }
                }
            }

            totalExp = GetTotalExp(r.isUser, r.oldLevel, r.oldExp, r.newLevel, r.newExp);
            // When the delta label is inactive, the end message reports 0 instead of the real
            // total.
            if (expDelta.gameObject.activeInHierarchy)
            {
                var msg = new MsgLevelUpEnd
                {
                    totExp = totalExp
                };
                MessageBroker.Default.Publish(msg);
            }
            else //エフェクトが切られてたら
            {
                //リザルトから送られてこない
                var msg = new MsgLevelUpEnd
                {
                    totExp = 0
                };
                MessageBroker.Default.Publish(msg);
            }

            yield return null;
        }
        #endregion

        void ShowMaxLevel(int maxLevel)
        {
            // Pins the gauge full, hides the delta label's parent, and turns on Label_max under
            // the grandparent if it is found.
            UpdateSlideF(1.0f);
            expDelta.transform.parent.gameObject.SetActive(false);

            var parent = expDelta.transform.parent;
            if (parent.parent != null)
            {
                var tior = parent.parent.FindIgnoreActivePath("Label_max");
                if (tior != null)
                {
                    tior.gameObject.SetActive(true);
                }
            }
        }

        void HideMaxLevel()
        {

        }

        void UpdateSlideF(float v)
        {
            uiSlider.value = v;
        }

        public static long GetTotalExp(bool isUser, int oldLv, long oldExp, int newLv, long newExp)
        {
            long totol = 0;
            if (oldLv == newLv)
            {
                totol = newExp - oldExp;
            }
            else
            {
                // Across levels, each side becomes cumulative: the previous level's threshold plus
                // the exp within the level. With thresholds 100, 250, 450, 700: level 3 at 50 is
                // 250+50 = 300, level 5 at 30 is 700+30 = 730, so 430 is gained.
                long oldTotal = GetAbsoulteExpMax(isUser, oldLv - 1);
                oldTotal += oldExp; //現在の経験値

                long newTotal = GetAbsoulteExpMax(isUser, newLv - 1);
                newTotal += newExp; //現在の経験値

                return newTotal - oldTotal;
            }

            return totol;
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
