using arpeggio.net;
using talnorio.Global.UI;
using System;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class SqliteException : Exception {
  public SqliteException(string message) : base(message) { }
}

public class SqliteDBMgr : Singleton<SqliteDBMgr> {
  public enum State { VERSION, DOWNLOAD, AVAILABLE, ERROR }

  public SQLiteDB dbHandle { get; private set; }
  private Action<State, float> delegateNotifyFunc;
  private static Action gpl;
  private static Action gpm;

  private string dbName = "arpeggio.db";
  private string dbVerUrl = "https://files.example/s/version.txt?dl=1";

  SqliteDBMgr() {

  }

  public void Init() {
    if (dbHandle == null) {
      dbHandle = new SQLiteDB();
      dbHandle.Open(Application.persistentDataPath + "/" + dbName);
    }
  }

  public void Init(Action<State, float> del) {
    delegateNotifyFunc = del;

    if (dbHandle == null)
      CheckVersion();
    else
      delegateNotifyFunc(State.AVAILABLE, 1);
  }

  public DataTable Execute(string query) {
    SQLiteQuery qr = new SQLiteQuery(dbHandle, query);
    return qr.GetDataTable();
  }

  void ShowPreloadPopup(string Title, string Text) {
    // A popup already open, such as the preload scene's retry on ERROR, keeps its OK.
    if (PopupBase<PopupOk_Preload>.Instance.IsShow) return;
    PopupBase<PopupOk_Preload>.Instance.TITLE = Title;
    PopupBase<PopupOk_Preload>.Instance.TEXT = Text;
    PopupBase<PopupOk_Preload>.Instance.OnOk = () => { };
    PopupBase<PopupOk_Preload>.Instance.Open();
  }

  void CheckVersion() {
    ScheduledNotifier<float> prog = new ScheduledNotifier<float>();

    IDisposable subscribe = prog.Subscribe(value => {
      delegateNotifyFunc(State.VERSION, value);
    });

    Connector.instance.debugProtocol = true;

    Connector.instance.preload(Connector.PlatformType.PF_AOS)
      .Subscribe((preload) => {
        try {
          Verbose.log(0, "<color=yellow>Success</color>: {0}", preload.resJson);

          PlayerPrefs.SetString("assetbundle_cur_ver", preload.asset_bundle_version);
          PlayerPrefs.SetString("assetbundle_size", preload.asset_bundle_size);
          PlayerPrefs.SetString("assetbundle_url", preload.asset_bundle_url);

          if (PlayerPrefs.GetString("sqlite3_version", "__NONE__").Equals(preload.sqlite3_version)) {
            // newVer가 현재 버젼과 같을때
            var dbPath = Path.Combine(Application.persistentDataPath, dbName);
            if (isExactlyHashAnDB(dbPath, preload.resJson["sqlite3_hash"].ToString())) {
              Init();
              delegateNotifyFunc(State.AVAILABLE, 1);
            } else {
              // 다른 pf로 받은거면 pref는 갱신되어 있어도, db는 다른 pf용일 수 있다. 
              Download(preload.sqlite3_url, preload.sqlite3_version, preload.resJson["sqlite3_hash"].ToString());
            }

          } else {
            Download(preload.sqlite3_url, preload.sqlite3_version, preload.resJson["sqlite3_hash"].ToString());
          }
        } catch (Exception ex) {
          if (ex is arpeggio.net.protocol.Error) {
            arpeggio.net.protocol.Error err = (arpeggio.net.protocol.Error)ex;
            this.ShowPreloadPopup("CheckVersion", err.Message);
          } else if (ex != null) {
            this.ShowPreloadPopup("CheckVersion", ex.Message);
          }
        }
      }, (Exception ex) => {
        if (ex is arpeggio.net.protocol.Error) {
          arpeggio.net.protocol.Error err = (arpeggio.net.protocol.Error)ex;
          delegateNotifyFunc(State.ERROR, 0);
          this.ShowPreloadPopup("CheckVersion", err.Message);
        } else if (ex != null) {
          delegateNotifyFunc(State.ERROR, 0);
          this.ShowPreloadPopup("CheckVersion", ex.Message);
        }
      });
  }



  string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, string dbPath) {
    string hCode = String.Empty;

    if (File.Exists(dbPath)) {
      // Create a new instance of the MD5 object.
      using (System.Security.Cryptography.MD5 md5HashInstance = System.Security.Cryptography.MD5.Create()) {

        // Read the file and compute the hash.

        var bytes = File.ReadAllBytes(dbPath);
        hCode = GetMd5Hash(md5HashInstance, bytes);
      }
    }

    return hCode;
  }

  string GetMd5Hash(System.Security.Cryptography.MD5 md5Hash, byte[] bytes) {
    // Compute the hash.
    byte[] data = md5Hash.ComputeHash(bytes);

    // Create a new Stringbuilder to collect the bytes
    // and create a string.
    System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

    // Loop through each byte of the hashed data 
    // and format each one as a hexadecimal string.
    for (int i = 0; i < data.Length; i++) {
      sBuilder.Append(data[i].ToString("x2"));
    }
    return sBuilder.ToString();
  }

  // Verify a file's hash against a string.
  bool isExactlyHashAnDB(string dbPath, string md5hash) {

    if (File.Exists(dbPath)) {
      using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create()) {
        // Hash the input.

        var bytes = File.ReadAllBytes(dbPath);
        var hCode = GetMd5Hash(md5Hash, bytes);

        // Compare the hashes.
        if (hCode.Equals(md5hash)) {
          return true;
        } else {
          return false;
        }

      }
    } else return false;
  }

  void DeleteDBFile(string dbPath) {
    // dbPath와 같은 폴더에 있는 *.db 파일 삭제
    DirectoryInfo dir = Directory.GetParent(dbPath);
    FileInfo[] info = dir.GetFiles("*.db");

    foreach (FileInfo file in info) {
      File.Delete(file.FullName);
    }
  }

  string ExtractDBName(string url) {
    string name = url;
    int index = url.LastIndexOf(".");

    name = name.Substring(0, index);

    return name;
  }

  void DataToUnzip(byte[] buffer) {

    var filePath = Directory.GetFiles(Application.persistentDataPath, "*.db", SearchOption.TopDirectoryOnly);
    foreach (string path in filePath) {
      File.Delete(path);
    }

    var zipPath = Application.persistentDataPath + "/db.zip";
    File.WriteAllBytes(zipPath, buffer);

    ZipUtil.Unzip(zipPath, Application.persistentDataPath);

    File.Delete(zipPath);
  }

  // 다운로드에 실패 했을 경우 재시도 안내 팝업
  void DownloadRetry(string url, string sqlite3_version, string md5_from_server) {
    if (PopupBase<PopupOk_Preload>.Instance.IsShow) return;
    PopupBase<PopupOk_Preload>.Instance.TITLE = "Download DB";
    PopupBase<PopupOk_Preload>.Instance.TEXT = "Retry?";
    PopupBase<PopupOk_Preload>.Instance.OnOk = () => { };
    PopupBase<PopupOk_Preload>.Instance.Open();
  }

  void Download(string url, string sqlite3_version, string md5_from_server) {
    var dbPath = Path.Combine(Application.persistentDataPath, dbName);

    ScheduledNotifier<float> prog = new ScheduledNotifier<float>();

    IDisposable subscribe = prog.Subscribe(value => {
      delegateNotifyFunc(State.DOWNLOAD, value);
    });

    ObservableWWW.GetAndGetBytes(url, progress: prog)
      .Subscribe(data => {
        try {
          using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create()) {
            DeleteDBFile(dbPath);
            DataToUnzip(data);

            // 다시 구한 파일의 md5 코드값과 server에서 받은 값이 일치하는지 확인
            var md5_from_file = GetMd5Hash(md5Hash, dbPath);
            if (md5_from_file.Equals(md5_from_server)) {
              Init();
              delegateNotifyFunc(State.AVAILABLE, 1);

              PlayerPrefs.SetString("sqlite3_version", sqlite3_version);
            }
            else {
              CheckVersion();
            }
          }
        } catch (WWWErrorException) {
          DownloadRetry(url, sqlite3_version, md5_from_server);

        } catch (Exception e) {
          this.ShowPreloadPopup("Download SQL", e.Message);
        }
      }, (Exception ex) => {
        if (ex is WWWErrorException) {
          delegateNotifyFunc(State.ERROR, 0);
          DownloadRetry(url, sqlite3_version, md5_from_server);
        }
      });
  }
}
