/*
 * Shows one 3D model at a time in a render-to-texture view for the warehouse, user-info and
 * skill-lab screens. Init records the screen type and moves charObjRoot to that screen's
 * serialized position and rotation, while ShowMentalModel later picks a show method by that type.
 * Every show method first calls ResetItem, which destroys the previous instances and hides the
 * roots, then looks up the row for the given idx in ship_info through SqliteDBMgr, copies the
 * model through ResMgr and places it under the matching root. Ship models also receive decal and
 * glow colors from the same row.
 */
using System;
using UnityEngine;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseRTP : MonoBehaviour
    {
        /// <summary>
        /// None makes Init and ShowMentalModel do nothing.
        /// </summary>
        public enum ViewType : byte
        {
            None,
            Warehouse,
            UserInfo,
            SkillLab
        }

        #region UI Componatne
        [SerializeField]
        private GameObject itemRoot;
        [SerializeField]
        private GameObject shipRoot;
        [SerializeField]
        private GameObject charRoot;
        [SerializeField]
        private GameObject shipObjRoot;
        [SerializeField]
        private GameObject charObjRoot;
        [SerializeField]
        private GameObject shipbg;
        [SerializeField]
        private GameObject warehouseBg;
        [SerializeField]
        private GameObject userInfoBg;

        /// <summary>
        /// Set by Init and read by ShowMentalModel, so Init must run first for ShowMentalModel to
        /// show anything.
        /// </summary>
        private ViewType vType;
        Vector3 charRot = Vector3.zero;
        Vector3 shipRot = new Vector3(0, -132, 0);

        /// <summary>
        /// Per-screen placements of charObjRoot, chosen by Init from the view type.
        /// </summary>
        [SerializeField]
        private Vector3 warehousePos = Vector3.zero;
        [SerializeField]
        private Vector3 warehouseRot = Vector3.zero;
        [SerializeField]
        private Vector3 userinfoPos = Vector3.zero;
        [SerializeField]
        private Vector3 userinfoRot = Vector3.zero;
        [SerializeField]
        private Vector3 skillLabPos = Vector3.zero;
        [SerializeField]
        private Vector3 skillLabRot = Vector3.zero;
        #endregion

        /// <summary>
        /// RTP Mental Model 처리 관련 초기 세팅
        /// </summary>
        public void Init(ViewType _type)
        {
            // Each case also sets which backgrounds are active: UserInfo uses only its own,
            // Warehouse turns on the warehouse and ship backgrounds, SkillLab only the warehouse
            // one.
            vType = _type;

            switch(vType)
            {
                case ViewType.UserInfo:
                    charObjRoot.transform.localPosition = userinfoPos;
                    charObjRoot.transform.localRotation = Quaternion.Euler(userinfoRot);
                    warehouseBg.SetActive(false);
                    shipbg.SetActive(false);
                    userInfoBg.SetActive(true);
                    ShowItem();
                    break;

                case ViewType.Warehouse:
                    charObjRoot.transform.localPosition = warehousePos;
                    charObjRoot.transform.localRotation = Quaternion.Euler(warehouseRot);
                    warehouseBg.SetActive(true);
                    shipbg.SetActive(true);
                    userInfoBg.SetActive(false);
                    ShowItem();
                    break;

                case ViewType.SkillLab:
                    charObjRoot.transform.localPosition = skillLabPos;
                    charObjRoot.transform.localRotation = Quaternion.Euler(skillLabRot);
                    warehouseBg.SetActive(true);
                    shipbg.SetActive(false);
                    userInfoBg.SetActive(false);
                    ShowItem();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 현재 모드에 맞게 정신체를 표시합니다.
        /// </summary>
        public void ShowMentalModel(long _mIdx)
        {
            // ResetItem also runs inside the called method, so the previous model is gone either
            // way.
            ResetItem();

            switch (vType)
            {
                case ViewType.UserInfo:
                    ShowOnlyMentalModel(_mIdx);
                    break;

                case ViewType.Warehouse:
                    ShowMentalModelAndShipBG(_mIdx);
                    break;

                case ViewType.SkillLab:
                    ShowOnlyMentalModel(_mIdx);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Warehouse모드에서 정신체와 배경을 표시합니다.
        /// </summary>
        public void ShowMentalModelAndShipBG(long _mIdx)
        {
            // Only the first row of the result is read, so idx is expected to identify one ship.
            ResetItem();
            charRoot.SetActive(true);
            DataTable table = SqliteDBMgr.Instance.Execute("SELECT MM_model_3d, bg_2D_ship FROM ship_info WHERE idx = " + _mIdx);

            string srcPath = table[0]["MM_model_3d"].ToString();
            GameObject shipObj = ResMgr.Instance.Copy<GameObject>(srcPath);
            shipObj.GetComponent<WarehouseObjRot>().Init();
            // Assigning parent keeps the world transform, so the local position, rotation and
            // scale are reset afterwards to sit exactly at the root.
            shipObj.transform.parent = charObjRoot.transform;
            shipObj.transform.localPosition = Vector3.zero;
            shipObj.transform.localRotation = Quaternion.identity;
            shipObj.transform.localScale = Vector3.one;
            shipObj.SetActive(true);

            shipbg.SetActive(true);
            // A non-string value, such as a database null, leaves the background visible with
            // whatever texture it already had.
            if (table[0]["bg_2D_ship"] is string)
            {
                string bgSrc = table[0]["bg_2D_ship"].ToString();
                Texture bgTex = ResMgr.Instance.Refrence<Texture>(bgSrc);
                Renderer bgRenderer = shipbg.GetComponent<Renderer>();
                bgRenderer.material.mainTexture = bgTex;
            }
        }

        /// <summary>
        /// UserInfo and Skill Laboratory 모드에서 정신체를 표시합니다.
        /// </summary>
        public void ShowOnlyMentalModel(long _mIdx)
        {
            // Same as the warehouse variant but without touching the ship background.
            ResetItem();
            charRoot.SetActive(true);
            DataTable table = SqliteDBMgr.Instance.Execute("SELECT MM_model_3d, bg_2D_ship FROM ship_info WHERE idx = " + _mIdx);

            string srcPath = table[0]["MM_model_3d"].ToString();
            GameObject shipObj = ResMgr.Instance.Copy<GameObject>(srcPath);
            shipObj.GetComponent<WarehouseObjRot>().Init();
            shipObj.transform.parent = charObjRoot.transform;
            shipObj.transform.localPosition = Vector3.zero;
            shipObj.transform.localRotation = Quaternion.identity;
            shipObj.transform.localScale = Vector3.one;
            shipObj.SetActive(true);
        }

        /// <summary>
        /// 전함을 표시합니다.
        /// </summary>
        public void ShowShipModel(long _mIdx)
        {
            // Shows the warehouse model of the ship under shipObjRoot instead of the character
            // root, colored from the row's decal and glow columns.
            ResetItem();
            shipRoot.SetActive(true);
            
            DataTable table = SqliteDBMgr.Instance.Execute("SELECT model_3D_warehouse, decal_rgb, glow_rgb FROM ship_info WHERE idx = " + _mIdx);

            string srcPath = table[0]["model_3D_warehouse"].ToString();
            GameObject shipObj = ResMgr.Instance.Copy<GameObject>(srcPath);
            shipObj.GetComponent<WarehouseObjRot>().Init();
            // Colors are applied before reparenting; the order does not affect the materials.
            ChangeDecal(table[0], shipObj);
            shipObj.transform.parent = shipObjRoot.transform;
            shipObj.transform.localPosition = Vector3.zero;
            shipObj.transform.localRotation = Quaternion.identity;
            shipObj.transform.localScale = Vector3.one;
            shipObj.SetActive(true);
        }

        /// <summary>
        /// 표시된 전함, 정신체 및 배경을 비활성화 합니다.
        /// </summary>
        public void ResetItem()
        {
            // Destroying the children of both object roots removes every previously copied model,
            // so repeated show calls do not stack instances.
            shipbg.SetActive(false);
            shipRoot.SetActive(false);
            charRoot.SetActive(false);
            NGUITools.DestroyChildren(charObjRoot.transform);
            NGUITools.DestroyChildren(shipObjRoot.transform);
        }

        /// <summary>
        /// 시각화 오브젝트 들을 활성화 시킵니다.
        /// </summary>
        public void ShowItem()
        {
            itemRoot.SetActive(true);
        }

        /// <summary>
        /// 시각화 오브젝트 들을 비활성화 시킵니다.
        /// </summary>
        public void HideItem()
        {
            itemRoot.SetActive(false);
        }

        /// <summary>
        /// 전함의 데칼, 글로우 색상을 변경합니다.
        /// </summary>
        private void ChangeDecal(DataRow row, GameObject ship)
        {
            // Each color column holds three 0 to 255 integers separated by semicolons, for example
            // "255;128;0" gives (1, 0.502, 0); fewer than three parts or a non-number throws.
            string val = row["decal_rgb"].ToString();
            string[] vals = val.Split(';');
            Color color = new Color(Convert.ToInt32(vals[0]) / 255.0f, Convert.ToInt32(vals[1]) / 255.0f, Convert.ToInt32(vals[2]) / 255.0f);

            val = row["glow_rgb"].ToString();
            vals = val.Split(';');
            Color glow = new Color(Convert.ToInt32(vals[0]) / 255.0f, Convert.ToInt32(vals[1]) / 255.0f, Convert.ToInt32(vals[2]) / 255.0f);

            var renderers = ship.GetComponentsInChildren<Renderer>();
            foreach (Renderer rd in renderers)
            {
                // Reading Renderer.material gives that renderer its own material instance, so
                // other ships sharing the asset are not recolored.
                Material mat = rd.material;
                mat.SetColor("_DecalColor", color);
                mat.SetColor("_GlowColor", glow);
                rd.material = mat;
            }
        }
    }
}
