/*
 * Base for the warehouse growth screens. It holds the shared animation layers, the controller that
 * opened the screen, the selected list item and the open tab, and it declares the operations each
 * screen implements for selection, tabs, reload, reinforcement and breakthrough. PlayEffectOnce is
 * a shared helper that spawns a named effect prefab under this object and removes it once its
 * particles stop.
 */
using UnityEngine;
using System;
using talnorio.Global.Util;
using UniRx;

namespace talnorio.Mainlobby.Warehouse
{
    /// <summary>
    /// 強化懲罰メインクラス
    /// </summary>
    public abstract class WarehouseGrowthMain : MonoBehaviour
    {
        /// <summary>
        /// 開始時アニメレイヤー
        /// </summary>
        [SerializeField] protected GameObject infoMain;

        /// <summary>
        /// 待機アニメレイヤー
        /// </summary>
        [SerializeField] protected GameObject listMain;

        /// <summary>
        /// このクラスを呼んだCtrl
        /// </summary>
        protected WarehouseGrowth ctrl;

        /// <summary>
        /// リストで選択したアイテムのオブジェクト
        /// </summary>
        protected GameObject targetItem;

        /// <summary>
        /// 現在開いているタブ
        /// </summary>
        protected GrowthTabType tabType;

        public abstract void Init(WarehouseGrowth _ctrl);
        public abstract void OnSelectItem(GameObject _item);
        public abstract void OnClickTabItem(GrowthTabType _type);
        public abstract void OnChangeItem(GameObject _item);
        public abstract void OnCancelItem(GameObject _item);
        public abstract void Reload(GrowthTabType _type, long _targetItemUid);
        public abstract void ReleaseAllListItem();
        public abstract void OnReinforce(string selectedIds);
        public abstract void OnReinforceAuto(int _cnt);
        public abstract void OnReinforceCancel();
        public abstract void OnBreakthrough(string selectedIds);
        public abstract void OnBreakthroughAuto(int _cnt);

        #region Common
        /// <summary>
        /// Copies the prefab through ResMgr and reparents it under this object. Setting
        /// transform.parent keeps the world pose, so the prefab's own local position, rotation and
        /// scale are saved first and reapplied afterwards.
        /// </summary>
        protected void PlayEffectOnce(string _name)
        {
            var effectRoot = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Warehouse/ui/" + _name);
            var localPos = effectRoot.transform.localPosition;
            var localRot = effectRoot.transform.localRotation;
            var localScale = effectRoot.transform.localScale;
            effectRoot.transform.parent = this.transform;
            effectRoot.transform.localPosition = localPos;
            effectRoot.transform.localRotation = localRot;
            effectRoot.transform.localScale = localScale;
            // Only the first child's ParticleSystem is played and watched, so the prefab needs one
            // there.
            var effect = effectRoot.transform.GetChild(0).gameObject;

            var effectScript = effect.GetComponent<ParticleSystem>();
            effectScript.Play();

            // 1フレームずつ監視し再生中かどうかを監視
            Observable.EveryUpdate()
          .Subscribe(_ =>
          {
              // Checked every frame. Once the particles stop, the whole copied root is destroyed,
              // and AddTo(effectRoot) ends this check along with it.
              if (!effectScript.isPlaying)
              {
                  Destroy(effectRoot);
              }
          }).AddTo(effectRoot);
        }
        #endregion
    }
}
