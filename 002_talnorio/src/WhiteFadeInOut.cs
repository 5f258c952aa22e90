/*
 * Fades this object's alpha with TweenAlpha in response to MessageBroker messages. MsgFade tweens
 * to one target and runs OnComplete after its duration. MsgFadeInOut fades up to full alpha and
 * back to zero, and each half takes half the duration.
 */
using UnityEngine;
using UniRx;
using System;

public class WhiteFadeInOut : MonoBehaviour
{
    public class MsgFade
    {
        public enum MODE
        {
            IN, OUT,
        }
        public MODE mode;
        public float duration;
        public Action OnComplete;
    }
    public class MsgFadeInOut : MsgFade
    {
        
    }
    
    float totalDuration;

    void Awake()
    {
        MessageBroker.Default.Receive<MsgFadeInOut>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            WhiteFadeIn(_x.duration);
        });

        MessageBroker.Default.Receive<MsgFade>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            float target = 0;
            if (_x.mode == MsgFade.MODE.IN)
            {
                target = 1;
            }
            TweenAlpha.Begin(this.gameObject, _x.duration, target, 0);

            // OnComplete runs from a separate timer of the same duration, not from the end of the
            // tween.
            Observable.Timer(System.TimeSpan.FromSeconds(_x.duration)).Subscribe(_xx =>
            {
                if (_x.OnComplete != null)
                    _x.OnComplete();
            });
        });
    }

    void WhiteFadeOut()
    {
        TweenAlpha.Begin(this.gameObject, totalDuration / 2, 0, 0);
    }

    void WhiteFadeIn(float duration)
    {
        // The duration is kept in a field because Invoke cannot pass arguments to WhiteFadeOut.
        // With a duration of 2, alpha rises over 1 second, then WhiteFadeOut is invoked after 1
        // second and lowers it over the next second.
        totalDuration = duration;
        TweenAlpha.Begin(this.gameObject, totalDuration / 2, 1, 0);
        Invoke("WhiteFadeOut", duration / 2);
    }
}
