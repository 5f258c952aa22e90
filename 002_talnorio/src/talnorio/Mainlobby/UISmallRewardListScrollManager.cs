/*
 * Scrolls one copy of a mail's reward strip leftward across its panel. A Start message that
 * matches its list index and current mail UID begins the scroll. Once the strip's right edge
 * enters the panel, it publishes Arrive a single time so that the other copy can begin. After the
 * strip has fully left, it returns to its start position past the right edge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public enum MsgTypeMailScroll
    {
        Start,
        Arrive
    }

    public class SmallRewardListScrollManager : MonoBehaviour
    {
        [SerializeField] private int listIndex;
        [SerializeField] private Transform tranListObj;

        private float panelWidth;
        private float listWidth;

        private long mailUID;

        private float StartPosOffset = 100f;
        private float ScrollSpeed = 150f;

        void MoveToStartPos(bool _Init)
        {
            // Start position is just past the panel's right edge. On the initial setup, list 0
            // instead sits at 0 so it is visible before scrolling.
            float _X = panelWidth + StartPosOffset;
            if (listIndex == 0 && _Init)
            {
                _X = 0;
            }

            Vector3 _Pos = tranListObj.localPosition;
            _Pos.x = _X;
            tranListObj.localPosition = _Pos;
        }

        void Awake()
        {
            MessageBroker.Default.Receive<MsgMailScroll>().TakeUntilDestroy(this)
                .Where(a => a.listIndex == listIndex && a.msgType == MsgTypeMailScroll.Start && a.mailUID == mailUID)
                .Subscribe(_x =>
                {
                    listWidth = _x.listWidth;
                    StartCoroutine(StartListScroll());
                });
        }

        public void SetMailUID(long _MailUID, float _PanelWidth)
        {
            mailUID = _MailUID;
            panelWidth = _PanelWidth;
            MoveToStartPos(true);
        }

        IEnumerator StartListScroll()
        {
            yield return new WaitForEndOfFrame();

            Vector3 localPos = tranListObj.localPosition;
            float PosX = localPos.x;

            bool bSendArrive = false;
            while (true)
            {
                tranListObj.gameObject.SetActive(false);
                // Moves ScrollSpeed * fixedDeltaTime per 0.1 s step; with a fixedDeltaTime of 0.02
                // that is 3 units per step, about 30 per second.
                PosX -= Time.fixedDeltaTime * ScrollSpeed;
                localPos.x = PosX;
                tranListObj.localPosition = localPos;
                tranListObj.gameObject.SetActive(true);

                yield return new WaitForSeconds(0.1f);

                // The right edge is at listWidth + PosX; with width 500 and a panel of 400, Arrive
                // fires once PosX drops to -100.
                if (listWidth + PosX <= panelWidth && !bSendArrive)
                {
                    bSendArrive = true;
                    MessageBroker.Default.Publish(new MsgMailScroll()
                    {
                        msgType = MsgTypeMailScroll.Arrive, listIndex = listIndex, mailUID = mailUID
                    });
                }

                // Stops once the whole strip is left of x = 0.
                if (listWidth + PosX <= 0) break;
            }

            MoveToStartPos(false);
        }
    }
}
