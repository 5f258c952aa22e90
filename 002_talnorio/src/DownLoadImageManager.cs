using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using talnorio.Mainlobby;

/// <summary>
/// 다운로더에서 사용하는 다운로드 큐 매니저
/// </summary>
public class DownLoadImageManager : Singleton<DownLoadImageManager>
{
    #region GLOBAL_NAME
    private readonly string FOLDER_NAME_TEMP = "/Temp";
    private readonly string PATH_MAIN_EVENT = "/MainEvent";
    #endregion

    /// <summary>
    /// Only one download coroutine runs at a time. Requests made while it is true are queued in
    /// listDownLoadInfo.
    /// </summary>
    private bool isLoading;
    private int globalLoadingUID;

    //다운로드 할 리스트를 담을 변수
    public List<DownLoadInfo> listDownLoadInfo = new List<DownLoadInfo>();
    private Dictionary<string, Texture2D> dictLoadCompImage = new Dictionary<string, Texture2D>();

    public enum DownLoadContentsType
    {
        None,
        MainEvent_Attendance,        // 메인화면 출첵 배너이펙트
        MainEvent_Recommend,         // 메인화면 추천 이미지
    }

    public class DownLoadInfo
    {
        public int UID = -1;
        public string downLoadURL = string.Empty;
        public DownLoadContentsType contentsType;
        public OnCompleteLoadTexture onCallBack;
    }

    public delegate void OnCompleteLoadTexture(Texture2D _texture);


    /// <summary>
    /// 다운로드 리스트에 다운로드 할 컨텐츠 추가
    /// </summary>
    /// <param name="_contentsType"></param>
    /// <param name="_downLoadURL"></param>
    /// <param name="_callBack"></param>
    public void SetDownLoadImage(DownLoadContentsType _contentsType, string _downLoadURL, OnCompleteLoadTexture _callBack)
    {
        DownLoadInfo info = SetDataInit(_contentsType, _downLoadURL, _callBack);
        // The first request starts right away and is never put in the list. Only requests that
        // arrive during a load are queued, and they are picked up from the front.
        if (isLoading)
        {
            listDownLoadInfo.Add(info);
            return;
        }

        StartCoroutine(DownLoadImage(info));
    }

    private DownLoadInfo SetDataInit(DownLoadContentsType _contentsType, string _downLoadURL, OnCompleteLoadTexture _callBack)
    {
        globalLoadingUID++;
        return new DownLoadInfo { UID = globalLoadingUID, contentsType = _contentsType, downLoadURL = _downLoadURL, onCallBack = _callBack };
    }

    //리스트에 있는 컨텐츠 다운로드 해줌
    private IEnumerator DownLoadImage(DownLoadInfo _info)
    {
        isLoading = true;     // 로딩중 UID

        string fileName = System.IO.Path.GetFileName(_info.downLoadURL);
        Texture2D texture = null;

        // An empty URL loads nothing: its texture stays null, as after a failed download, and it
        // is answered and leaves the queue below like any other.
        if (string.IsNullOrEmpty(_info.downLoadURL))
        {
        }
        // IsExistImageFile also deletes every other file in the content type's folder, so each
        // folder keeps at most one cached image.
        else if (IsExistImageFile(_info.contentsType, fileName))    // 다운로드 된 파일인지 확인
        {
            // 해당 이미지 메모리에 있는지 확인 
            if (dictLoadCompImage.TryGetValue(fileName, out texture))
            {
                
            }
            else
            {
                // Path example: persistentDataPath + "/MainEvent/MainEvent_Recommend" + "/" +
                // fileName.
                byte[] bytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + GetDownLoadFolder(_info.contentsType) + "/" + fileName);
                texture = new Texture2D(1, 1);
                texture.LoadImage(bytes);
                // Keyed by file name only. Two content types using the same file name share one
                // texture entry.
                dictLoadCompImage.Add(fileName, texture);
            }
        }
        else
        {
            WWW www = new WWW(_info.downLoadURL);    // 해당 파일 다운로드

            yield return www;

            // On error, texture stays null and the callback receives null.
            if (string.IsNullOrEmpty(www.error))
            {
                texture = www.texture;
                dictLoadCompImage[fileName] = texture;

                System.IO.File.WriteAllBytes(Application.persistentDataPath + GetDownLoadFolder(_info.contentsType) + "/" + fileName, texture.EncodeToPNG());
            }

            www.Dispose();
        }

        if (texture != null)
        {
            texture.name = fileName;
        }

        if (_info.onCallBack != null)
        {
            _info.onCallBack(texture);
        }
        isLoading = false;

        // The finished item is removed before the front of the list is taken, so the next
        // coroutine starts on a different entry.
        Remove_DownLoadInfo(_info);
        DownLoadInfo nextInfo = GetNextDownLoadInfo();
        if (nextInfo != null)
        {
            StartCoroutine(DownLoadImage(nextInfo));
        }

        // Resetting the counter after every download means UIDs restart from 1, and entries still
        // queued can share a UID with new ones. The UID-based Remove then deletes the first match.
        globalLoadingUID = 0;

    }

    //다운로드 리스트에 추가
    private void Add_DownLoadInfo(DownLoadInfo _info)
    {
        int index = listDownLoadInfo.FindIndex(_x => _x.UID == _info.UID);
        if (index < 0)
        {
            listDownLoadInfo.Add(_info);
        }
    }

    //다운로드 리스트로 부터 삭제
    private void Remove_DownLoadInfo(DownLoadInfo _info)
    {
        int index = listDownLoadInfo.FindIndex(_x => _x.UID == _info.UID);
        if (index >= 0)
            listDownLoadInfo.RemoveAt(index);
    }

    /// <summary>
    /// 다운로드 리스트 중에 처음 데이터를 연결해줌.
    /// </summary>
    /// <returns></returns>
    private DownLoadInfo GetNextDownLoadInfo()
    {
        if (listDownLoadInfo == null || listDownLoadInfo.Count <= 0)
            return null;

        DownLoadInfo info = listDownLoadInfo[0];
        return info;
    }

    private void Clear_DownLoadInfo()
    {
        listDownLoadInfo.Clear();
    }


    /// <summary>
    /// 컨텐츠 타입에 따른 폴더 경로 지정
    /// </summary>
    /// <param name="_contentsType"></param>
    /// <returns></returns>
    private string GetDownLoadFolder(DownLoadContentsType _contentsType)
    {
        if (_contentsType == DownLoadContentsType.None)
            return FOLDER_NAME_TEMP;

        string folder = string.Empty;

        switch (_contentsType)
        {
            case DownLoadContentsType.MainEvent_Attendance:
            case DownLoadContentsType.MainEvent_Recommend:
                folder = PATH_MAIN_EVENT;
                break;
        }

        // Example: MainEvent_Attendance gives "/MainEvent/MainEvent_Attendance". None returns
        // "/Temp" without a subfolder.
        return string.Format("{0}/{1}", folder, _contentsType.ToString());
    }

    //이미지 파일 체크
    private bool IsExistImageFile(DownLoadContentsType _contentsType, string _fileName)
    {
        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(Application.persistentDataPath + GetDownLoadFolder(_contentsType));

        // A missing folder is created so the following WriteAllBytes has a directory to write to.
        if (!dir.Exists)
        {
            dir.Create();

            return false;
        }

        bool isExist = false;
        foreach (System.IO.FileInfo item in dir.GetFiles())
        {
            if (item.Name == _fileName)
            {
                isExist = true;
            }
            else
            {
                System.IO.File.Delete(item.FullName);
                isExist = false;
            }
        }

        return isExist;
    }
}
