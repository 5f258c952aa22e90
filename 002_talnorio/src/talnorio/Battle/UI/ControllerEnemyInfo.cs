/*
 * Holds references for one enemy info slot: Awake caches the portrait texture, name label, HP bar
 * and back HP bar by name.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerEnemyInfo : MonoBehaviour
    {
        public BattleData.Position position;
        
        string UID = null;

        UITexture Tex_Enemy;
        UILabel uiName;
        UIProgressBar uiHP;
        UIProgressBar uiHP_delay;

        // Use this for initialization
        void Awake ()
        {
            // Transform.Find with a plain name searches direct children only and returns null when
            // a child is absent, so each of these four must be an immediate child.
            Tex_Enemy = transform.Find ("Tex_Enemy").GetComponent<UITexture> ();
            uiName = transform.Find ("Label_Name").GetComponent<UILabel> ();
            uiHP = transform.Find ("Progress_HP").GetComponent<UIProgressBar> ();
			uiHP_delay = transform.Find ("Progress_HP_Back").GetComponent<UIProgressBar> ();
        }

        // Use this for initialization
        void Start ()
        {
        }
        
        // Update is called once per frame
        void Update ()
        {
        }
    }
}
