/*
 * Shows one skill state slot: Reload with a sprite name shows that sprite, while an empty name
 * hides it, and both paths hide the lock. SetLock toggles the lock on its own, so it has to follow
 * Reload to stick.
 */
using talnorio.databox;
using talnorio.Mainlobby.Warehouse;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillStateIconInfo : MonoBehaviour
    {
        [SerializeField]
        GameObject onObj;
        [SerializeField]
        UISprite onImg;
        [SerializeField]
        GameObject lockObj;
        [SerializeField]
        UISprite lockImg;

        void Awake()
        {

        }

        public void Reload(string imgName = "")
        {
            if (imgName.Length > 0)
            {
                onObj.SetActive(true);
                lockObj.SetActive(false);
                onImg.spriteName = imgName;
            }
            else
            {
                onObj.SetActive(false);
                lockObj.SetActive(false);
            }
        }

        public void SetLock(bool isLock)
        {
            lockObj.SetActive(isLock);
        }
    }
}
