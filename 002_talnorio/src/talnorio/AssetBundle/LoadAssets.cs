/*
 * Downloads the platform manifest and then each listed asset bundle in turn through
 * AssetBundleManager, exposing progress for a caller that polls it. StartDownload runs Initialize,
 * which sets IsLoading while it works, advances curBundle after the manifest and after each
 * bundle, and pauses one second between bundles. CurDownProgress reads the active WWW of the
 * current entry.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace talnorio.AssetBundle
{
    public class LoadAssets : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is a placeholder that Initialize replaces with the platform name, so the
        /// manifest is loaded first and four content bundles follow.
        /// </summary>
        List<string> bundleNameList = new List<string>
        {
            string.Empty,
            "sound",
            "graphics",
            "prefabs",
            "fx"
        };

        int curBundle = 0;
        public bool IsLoading { get { return isLoading; } }
        public int TotBundleCnt { get { return bundleNameList.Count; } }
        public int CurBundleCnt { get { return curBundle; } }
        public string CurBundleName { get { return bundleNameList[curBundle]; } }

        bool isLoading = false;

        /// <summary>
        /// Returns the 0 to 1 progress of the current entry's download, or 1 when
        /// AssetBundleManager has no WWW for it.
        /// </summary>
        public float CurDownProgress()
        {
            var downInfo = AssetBundleManager.GetWWW(bundleNameList[curBundle]);
            if (downInfo != null)
            {
                return downInfo.progress;
            }

            return 1;
        }

        /// <summary>
        /// Restarting resets curBundle to 0 and loads the whole list again.
        /// </summary>
        public void StartDownload()
        {
            StartCoroutine(Initialize());
        }

        protected IEnumerator Initialize()
        {
            // Filled in at run time so the first entry matches the manifest bundle for the current
            // platform.
            bundleNameList[0] = AssetBundles.Utility.GetPlatformName();
            isLoading = true;
            curBundle = 0;

            AssetBundleManager.SetDevelopmentAssetBundleServer();
            AssetBundleLoadManifestOperation manifestOperation = AssetBundleManager.Initialize();
            if (manifestOperation != null)
            {
                yield return StartCoroutine(manifestOperation);
            }

            ++curBundle;
            // idx and curBundle advance together, so CurBundleName always names the bundle for
            // this pass.
            for (int idx = curBundle; idx < TotBundleCnt; ++idx)
            {
                AssetBundleLoadBundleOperation prefabOperation = AssetBundleManager.InitializeBundle(CurBundleName);
                if (prefabOperation != null)
                {
                    yield return StartCoroutine(prefabOperation);
                }

                yield return new WaitForSeconds(1);

                ++curBundle;
            }

            isLoading = false;
        }
    }
}
