/*
 * Drives an experience bar slider, animating it level by level. Two broker messages reach it,
 * filtered to the owning object: MsgInit sets the slider directly, and MsgRun starts CoExpEasing.
 * CoExpEasing has ProduceMsgQ2 split the old-to-new experience into one fill segment per level,
 * tweens each segment in turn, and fires level-up or max-level effects between segments. When the
 * queue is empty it publishes MsgLevelUpEnd. The static helpers turn per-level experience limits
 * into level spans and earned totals, using the user or the mental model lookup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

using talnorio.Rabbit;
using Server;

using system = talnorio.Server.Modules.system;
using static talnorio.Server.SQL;

using BattleFlag;
using talnorio.Global;

namespace talnorio.Battle.UI
{
    public class ControllerExpBarBase : MonoBehaviour
    {
        /// <summary>
        /// Found on this same object in Awake; every slider update goes through it.
        /// </summary>
        UISlider uiSlider;
        public UILabel expMax;
        public GameObject levelUpFX;
        long totalExp;

        /// <summary>
        /// Set by the tween's completion callback; CoExpEasing polls it to know the current segment
        /// has finished.
        /// </summary>
        bool isNext;
        bool isMaxLevel;

        /// <summary>
        /// Published by OnLevelUP, carrying this bar's object and the level passed to it.
        /// </summary>
        public class MsgLevelUp
        {
            public GameObject obj;
            public int currLevel;
        }
        public class MsgLevelUpEnd
        {
            public GameObject obj;
            // 이번 EXP 합계. 유저와 AI가 다르다.
            public long totExp;
        }
        //==========================================================================================

        void Awake()
        {
            uiSlider = GetComponent<UISlider>();

            if (levelUpFX != null)
            {
                levelUpFX.gameObject.SetActive(false);
            }

            // Several bars share the default broker, so each subscription keeps only messages
            // whose ownObj is this object. TakeUntilDestroy drops the subscription when the object
            // is destroyed.
            MessageBroker.Default.Receive<MsgInit>().TakeUntilDestroy(this).Where((_x) =>
            {
                return gameObject == _x.ownObj;
            }).Subscribe(_x =>
            {
                // Init hides the max-level label, so a bar set to max earlier does not keep
                // showing it after a reset.
                expMax.gameObject.SetActive(false);
                Init(_x);                
            });

            MessageBroker.Default.Receive<MsgRun>().TakeUntilDestroy(this).Where((_x) =>
            {
                return gameObject == _x.ownObj;
            }).Subscribe(_x =>
            {
                Launch(_x);
            });
        }

        void Start()
        {
            
        }

        public class MsgInit
        {
            // Expのオーナーが、ユーザかel_iNpc
            public GameObject ownObj;
            public long exp;
            public float slideValue;
        }

        /// <summary>
        /// Jumps the slider straight to the given fraction without animating.
        /// </summary>
        void Init(MsgInit msg)
        {
            uiSlider.value = msg.slideValue;
        }
        //==========================================================================================

        void OnLevelUP(int lv)
        {
            // 경험치가 다 찬 상태
            // 레벨업 FX
            if (levelUpFX != null)
            {
                // Plays the level-up FX only when one is assigned in the inspector.
                StartCoroutine(CoWaitEnd(levelUpFX));
            }

            MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound { fileName = "GaugeUpEffect" });

            // 이벤트 보내기.
            MsgLevelUp lvidx = new MsgLevelUp { obj = gameObject, currLevel = lv };
            MessageBroker.Default.Publish(lvidx);
        }

        /// <summary>
        /// Activates the FX, plays its particle system and polls IsAlive once per frame until every
        /// particle is gone, then hides it again. The FX object needs a ParticleSystem component.
        /// </summary>
        IEnumerator CoWaitEnd(GameObject obj)
        {
            if(levelUpFX == null)
            {
                yield break;
            }

            levelUpFX.SetActive(true);
            ParticleSystem ps = levelUpFX.GetComponent<ParticleSystem>();
            ps.Play();

            while (ps.IsAlive())
            {
                yield return null;
            }

            levelUpFX.SetActive(false);
        }
        //==========================================================================================
        // 게이지 표현 제어
        public class MsgRun
        {
            public GameObject ownObj;
            // if ! User then AI
            public bool isUser;
            public int oldLevel;
            public int newLevel;
            public long oldExp;
            public long newExp;
            /// <summary>
            /// Passed to iTween as its "speed" option for every segment.
            /// </summary>
            public float speed;
            public int MaxLevel;
        }
        void Launch(MsgRun r)
        {
            StartCoroutine(CoExpEasing(r));
        }

        //==============================================================================================

        // 경험치의 레벨 구간의 범위를 St~Ed로 가져온다.
        static public long GetDeltaExpMax(bool isUser, int currLv)
        {
            // Limits are cumulative, so one level's span is the difference of two of them. For
            // example, if level 3 ends at 300 and level 2 at 180, level 3 spans 120. Level 1 spans
            // its own limit, because levels below 1 count as 0.
            return GetAbsoulteExpMax(isUser, currLv) - GetAbsoulteExpMax(isUser, currLv - 1);
        }

        /// <summary>
        /// Returns the cumulative experience that ends level currLv, or 0 below level 1. ret starts
        /// at 0, so a lookup that never writes it also yields 0.
        /// </summary>
        static long GetAbsoulteExpMax(bool isUser, int currLv)
        {
            if (currLv < 1)
            {
                return 0;
            }

            long ret = 0;
            if (isUser)
            {
                SQLQuery.GetUserExpMax(currLv, out ret);
            }
            else
            {
                SQLQuery.GetMentalModelExpMinMax(currLv, out ret);
            }

            return ret;
        }
        void tonext()
        {
            isNext = true;
        }

        /// <summary>
        /// One tween segment: begin and end are slider fractions within the span of currLevel.
        /// </summary>
        public struct MsgSlide
        {
            public float begin;
            public float end;
            public int currLevel;

        }
        void ProduceMsgQ(out Queue<MsgSlide> msgQ, MsgRun r)
        {
            msgQ = new Queue<MsgSlide>();

            int beginLevel = r.oldLevel;
            long exp = r.oldExp;
            do
            {
                long levelMax = GetAbsoulteExpMax(r.isUser, beginLevel);
                long remain = r.newExp > levelMax ? levelMax : r.newExp;

                msgQ.Enqueue(new MsgSlide { begin = (float)exp / (float)levelMax, end = (float)remain / (float)levelMax });
                exp += levelMax;

                beginLevel++;
            } while (beginLevel <= r.newLevel);

        }

        // make range from q.
        void ProduceMsgQ2(out Queue<MsgSlide> msgQ, MsgRun r)
        {
            msgQ = new Queue<MsgSlide>();

            long levelMax = 0;
            int  level = 0;
            // With no level change there is one segment, from oldExp/span to newExp/span of the
            // current level.
            if(r.oldLevel == r.newLevel)
            {
                level = r.oldLevel;
                levelMax = GetDeltaExpMax(r.isUser, level);

                // 해당 레벨의 MAX를 가져오는 처리 실패
                if(levelMax < 0)
                {
                    // A negative span means the lookup failed. Both ends are then computed from
                    // oldExp alone, so the bar does not travel.
                    levelMax = r.oldExp;
                    r.newExp = r.oldExp;
                }

                MsgSlide q1 = new MsgSlide();
                q1.currLevel = level;
                q1.begin = (float)r.oldExp / (float)levelMax;
                q1.end =   (float)r.newExp / (float)levelMax;
                
                msgQ.Enqueue(q1);
            }
            else
            {
                // 레벨 바 표현
                long exp = r.oldExp;
                // Every level passed through gets a segment that ends at 1, a full bar.
                for (int i=(int)r.oldLevel; i< r.newLevel; i++)
                {
                    level = i;                    
                    levelMax = GetDeltaExpMax(r.isUser, level);

                    MsgSlide q1 = new MsgSlide();
                    q1.currLevel = level;
                    q1.begin = (float)exp / (float)levelMax;
                    q1.end = (float)1f;                    
                    msgQ.Enqueue(q1);
                }

                // 새로운 레벨 바 표현                
                levelMax = GetDeltaExpMax(r.isUser, r.newLevel);

                float begin = 0;
                float end = r.newExp;
                // A zero cumulative limit for the new level is treated as the last level. The
                // final segment then becomes 0 to 1 over a span of 1, a full bar.
                if(GetAbsoulteExpMax(r.isUser, r.newLevel) == 0)
                {
                    // 마지막 레벨에 도달 했을 때.
                    begin = (float)0;
                    end = 1; // FULL. 
                    levelMax = 1;
                }
                else
                {
                    end = r.newExp;
                }

                // In every other case the new level's segment starts at an empty bar and fills to
                // newExp/span.
                MsgSlide q = new MsgSlide();
                q.currLevel = r.newLevel;
                q.begin = begin / levelMax;
                q.end = end / levelMax;
                msgQ.Enqueue(q);
            }
        }

        IEnumerator CoExpEasing(MsgRun r)
        {
            Queue<MsgSlide> msgQ = null;
            ProduceMsgQ2(out msgQ, r);

            while( msgQ.Count > 0)
            {
                MsgSlide q = msgQ.Dequeue();
                // Cleared before starting the tween so a completion left over from the previous
                // segment cannot skip the wait.
                isNext = false;

                // iTween calls UpdateSlideF with each value and tonext at the end, both by method
                // name, so renaming either breaks the animation.
                iTween.ValueTo(gameObject, iTween.Hash(
                    "speed", r.speed,
                    "easetype", iTween.EaseType.linear,
                    "from", q.begin,
                    "to", q.end,
                    "onupdate", "UpdateSlideF",
                    "oncomplete", "tonext"));

                while (!isNext)
                {
                    yield return null;
                }

                // 레벨업이 있겠지만. 현재 레벨 처리를 위해서.
                int nextLevel = q.currLevel + 1;
                int fixedLv = (r.MaxLevel <= nextLevel) ? r.MaxLevel : nextLevel;

                // 마지막 q이고, q.end가 1 이면, Max의 의미 이므로
                if (msgQ.Count == 0 && q.end >= 1f)
                {
                    if (q.currLevel == r.MaxLevel && !r.isUser)
                    {
                        ShowMaxLevel(r.MaxLevel);
                    }
                }
                else if(q.begin < q.end && q.end >= 1f)
                { 
                    // 위에꺼 걸리지 않은 상태..
                    // 마지막이 끝나지 않았을 때 END가 1이 아니어야.. 레벨업 FX가 나오지 않는다. 
                    OnLevelUP(nextLevel);
                }
            }


            MsgLevelUpEnd msg = new MsgLevelUpEnd();
            // r.newExp - r.oldExp(= 지금까지 보유하고 있던 경험치)
            msg.totExp = 0;
            // Sent after every segment has played, whatever the number of levels.
            MessageBroker.Default.Publish(msg);


            yield return null;
        }

        void ShowMaxLevel(int maxLevel)
        {
            // Forces the bar full before revealing the max-level label.
            UpdateSlideF(1f);
            this.expMax.gameObject.SetActive(true);
        }

        void HideMaxLevel()
        {

        }

        void UpdateSlideF(float v)
        {
            uiSlider.value = v;
        }

        // 결과 화면 표시에 이용
        static public long GetTotalExp(bool isUser, int oldLv, long oldExp, int newLv, long newExp)
        {
            // 지금까지의 경험치 합계를 구한다

            // 단순한 금번 경험치
            long curr = 0;
            // Within one level the gain is just the difference of the two exp values.
            if (oldLv == newLv)
            {
                curr = (newExp - oldExp);
            }
            else
            {
                // 변경 전 경험치 계산
                long oldT = GetAbsoulteExpMax(isUser, oldLv - 1);
                oldT += oldExp;

                // 변경 후 경험치 계산
                long newT = GetAbsoulteExpMax(isUser, newLv - 1);
                newT += newExp;

                return (newT - oldT);
            }

            return curr;
        }

        void Update()
        {

        }
    }
}
