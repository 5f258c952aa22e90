/*
 * A temporary decoy standing in for a ship. It holds its own clamped hit points, takes damage
 * through Damage, and removes itself with an effect when its HP reaches zero or its parent ship
 * dies. Start links the decoy to ParentShip.goDecoy, watches the ship's state, and sends the
 * decoy's audio clips to the effect-sound manager. CopyData gives it HP, a team, and the ship's
 * decal and glow colors. Destroying it clears goDecoy and destroys the GameObject of this
 * transform's parent.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle
{
    [RequireComponent(typeof(BoxCollider))]
    public class ControllerDecoy : MonoBehaviour
    {
        #region msg
        public class MsgDmg
        {
            public int dmgDelta;
            public ControllerShip attacker;
        }
        #endregion

        public scene_battle.Team myTeam;
        public GameObject effect;
        public GameObject orgShip;
        public ControllerShip ParentShip;
        public GameObject prefab_destroyEff;

        public AudioSource soundOnAwake;
        private int hp;
        private int maxHp;

        /// <summary>
        /// MaxHP must be set before HP, because HP clamps to [0, MaxHP]; with MaxHP still 0 any HP
        /// stores 0. CopyData follows this order.
        /// </summary>
        public int MaxHP
        {
            get { return maxHp; }
            set { maxHp = value; }
        }
        public int HP
        {
            get { return hp; }
            set { hp = Mathf.Clamp(value, 0, MaxHP); }
        }

        void Awake()
        {
        }

        void Start()
        {
            ParentShip.goDecoy = this;

            // Checked every frame. When the parent ship enters DEATH, the decoy clears the ship's
            // link and destroys itself.
            ObserveExtensions.ObserveEveryValueChanged(this.gameObject, (x) => ParentShip.eState).TakeUntilDestroy(this).
                Where(_x => _x == ControllerShip.eSTATE.DEATH).
                Subscribe(_xx =>
                {
                    ParentShip.goDecoy = null;
                    DestoryDecoy();
                });

            PlaySound_Efx(this.gameObject);
        }

        void Update()
        {
            // Hides the effect once its particle system stops playing, so the effect object must
            // carry a ParticleSystem.
            if (effect.activeSelf && !effect.GetComponent<ParticleSystem>().isPlaying)
            {
                effect.SetActive(false);
            }
        }


        public void CopyData(ControllerShip _ship, int _hp, scene_battle.Team _team)
        {
            MaxHP = _hp;
            HP = _hp;
            myTeam = _team;

            Transform modeltrans = orgShip.transform.Find("ModelRoot");
            Renderer[] renderers = modeltrans.GetComponentsInChildren<Renderer>();
            // Renderer.material returns this renderer's own material instance, so the recoloring
            // affects only this decoy's model.
            foreach (Renderer _renderer in renderers)
            {
                var mat = _renderer.material;
                mat.SetColor("_DecalColor", _ship.decalColor);
                mat.SetColor("_GlowColor", _ship.glowColor);
                _renderer.material = mat;
            }
        }
        

        public void Damage(ControllerShip attacker, int dmgDelta)
        {
            // Damage is ignored once HP is 0, so destruction is not triggered twice. HP 30 hit for
            // 50 drops to 0 and destroys the decoy.
            if (HP > 0)
            {
                HP = ((HP - dmgDelta) < 0) ? 0 : (HP - dmgDelta);

                if (HP == 0)
                {
                    DestoryDecoy();
                }
            }
        }

        public void DestoryDecoy()
        {
            GameObject goNew = GameObject.Instantiate(prefab_destroyEff, transform.position, Quaternion.identity) as GameObject;
            PlaySound_Efx(goNew);

            HP = 0;
            ParentShip.goDecoy = null;
            // Removes the parent object, so this component must sit under a container. The destroy
            // effect spawned above is a separate object and outlives it.
            Destroy(this.transform.parent.gameObject);

        }

        private void PlaySound_Efx(GameObject _efx)
        {
            // Includes inactive children. The clips are sent as messages rather than played from
            // these sources.
            var _audios = _efx.GetComponentsInChildren<AudioSource>(true);

            foreach (var _audio in _audios)
            {
                if(_audio == null || _audio.clip == null)
                {
                    continue;
                }
                MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound { audioClip = _audio.clip });
            }
        }
    }

}
