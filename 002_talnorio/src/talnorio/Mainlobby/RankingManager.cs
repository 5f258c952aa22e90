/*
 * Fills one ranking row from a BattleInfiniteRanking. It turns on one of four rank markers, writes
 * the wave, destroyed ship count, level and name labels, and loads the mental texture from its
 * resource path.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global;
    using talnorio.Global.Util;
    using UnityEngine;

    public class RankingManager : MonoBehaviour
    {
        [SerializeField]
        private UILabel labelWave;
        [SerializeField]
        private UILabel labelShipDeath;
        [SerializeField]
        private UILabel labelLevel;
        [SerializeField]
        private UILabel labelName;
        [SerializeField]
        private GameObject objRank1;
        [SerializeField]
        private GameObject objRank2;
        [SerializeField]
        private GameObject objRank3;
        [SerializeField]
        private GameObject normalRank;
        [SerializeField]
        private UILabel labelNormalRanking;
        [SerializeField]
        private UITexture texMental;

        /// <summary>
        /// All four markers are turned off first, so a reused pooled row does not keep its previous
        /// marker. Ranks 1 to 3 have their own markers with no number text. Any other value, e.g. 4
        /// or 0, shows the normal marker with strRanking.
        /// </summary>
        public void SetInfiniteRankingInfo(BattleInfiniteRanking _ranking)
        {
            this.objRank1.SetActive(false);
            this.objRank2.SetActive(false);
            this.objRank3.SetActive(false);
            this.normalRank.SetActive(false);
            switch (_ranking.iRanking)
            {
                case 1:
                    this.objRank1.SetActive(true);
                    break;

                case 2:
                    this.objRank2.SetActive(true);
                    break;

                case 3:
                    this.objRank3.SetActive(true);
                    break;

                default:
                    this.normalRank.SetActive(true);
                    this.labelNormalRanking.text = _ranking.strRanking;
                    break;
            }
            this.labelWave.text = _ranking.wave;
            this.labelShipDeath.text = _ranking.destroyShip;
            this.labelLevel.text = _ranking.level;
            this.labelName.text = _ranking.name;
            this.texMental.mainTexture = (Texture) Singleton<ResMgr>.Instance.Refrence(_ranking.pathMental, typeof(Texture));
        }
    }
}
