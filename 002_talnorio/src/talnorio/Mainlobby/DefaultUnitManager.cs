/*
 * When the object awakes, it gathers descendants whose names start with a UI prefix into separate
 * lists of buttons, labels, plain objects, textures, sprites and progress bars, then runs
 * button-click setup. Each list keeps traversal order, so an entry's index is its position among
 * objects sharing that prefix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;
using System.Linq;

namespace talnorio.Mainlobby
{
    public partial class DefaultUnitManager : ScrollItemManager
    {
        /// <summary>
        /// Per-type caches, filled only by InitUIObj.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        void Awake()
        {
            // 자식오브젝트에서 버튼찾아서 넣어주고 이벤트 처리.
            InitUIObj();
            TreatBtnClick();
        }

        /// <summary>
        /// Descendants() reaches every level below this object, not only direct children, and the
        /// query is lazy, so it runs only in the foreach below.
        /// </summary>
        void InitUIObj()
        {
            // Unity.Linq 로 테스트

            // 모든 자손을 가져옵니다
            IEnumerable<GameObject> queryObj = gameObject.Descendants()
                .Where(x => x.name.StartsWith("btn_u_") || x.name.StartsWith("label_u_") || x.name.StartsWith("obj_u_") || x.name.StartsWith("spr_u_")
                            || x.name.StartsWith("tex_u") || x.name.StartsWith("pgs_u_"));

            // Clearing first lets a repeated call rebuild the lists without duplicates.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            // Each object lands in at most one list; for example btn_u_a, label_u_x, btn_u_b give
            // listBtn indices 0 and 1 and listLabel index 0.
            foreach (var item in queryObj)
            {
                if (item.name.StartsWith("btn_u_"))
                {
                    // Casting the count gives the eUIBtn member with that value, or just its
                    // digits such as "2" if no member has it.
                    if (item.name != ((eUIBtn)listBtn.Count).ToString()) {
                    }
                    // GetComponent gives null when the UIButton is missing, and that null is still
                    // added, keeping later indices in step.
                    UIButton tempBtn = item.GetComponent<UIButton>();
                    listBtn.Add(tempBtn);
                }
                else if (item.name.StartsWith("label_u_"))
                {
                    if (item.name != ((eUILabel)listLabel.Count).ToString()) {
                    }
                    UILabel tempLabel = item.GetComponent<UILabel>();
                    listLabel.Add(tempLabel);
                }
                else if (item.name.StartsWith("obj_u_"))
                {
                    if (item.name != ((eUIObj)listObj.Count).ToString())
                    {
                    }
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("spr_u_"))
                {
                    if (item.name != ((eUISprite)listSprite.Count).ToString())
                    {
                    }
                    UISprite tempSprite = item.GetComponent<UISprite>();
                    listSprite.Add(tempSprite);
                }
                else if (item.name.StartsWith("tex_u_"))
                {
                    if (item.name != ((eUITexture)listTexture.Count).ToString())
                    {
                    }
                    UITexture tempTexture = item.GetComponent<UITexture>();
                    listTexture.Add(tempTexture);
                }
                else if (item.name.StartsWith("pgs_u_"))
                {
                    if (item.name != ((eUIProgress)listProgressBar.Count).ToString())
                    {
                    }
                    UIProgressBar tempProgress = item.GetComponent<UIProgressBar>();
                    listProgressBar.Add(tempProgress);
                }
            }
        }

        void TreatBtnClick()
        {

        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {

        }
    }
}
