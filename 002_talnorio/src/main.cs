/*
 * Drives a small database update screen. Load fetches a JSON version document and downloads the
 * database file when no version is stored or its localdb value has changed. The version is stored
 * only after that download succeeds. Clear deletes the stored version, every .db file and the
 * cache. Show reads the albums table into the on-screen log.
 */
using System.IO;
using Unity.Linq;
using System.Linq;
using UniRx;
using System;
using System.Collections.Generic;

public class main : UnityEngine.MonoBehaviour {

	public UnityEngine.UI.Button btn_clear;
	public UnityEngine.UI.Button btn_load;
	public UnityEngine.UI.Button btn_showdb;

	string log;
	public UnityEngine.UI.Text mText;
	public UnityEngine.UI.Scrollbar mProgress;

	/// <summary>
	/// Hides MonoBehaviour.print: it appends a line to log and shows the whole log in mText.
	/// </summary>
	private void print(string str)
	{
		log = log + str + "\n";
		mText.text = log; 
	}

	public string url_version = "https://www.dropbox.com/s/SHARE_ID/test.db?dl=0";
	private string dbPath;
	private SQLiteDB dbHandler;
	// Version response waiting to be stored until its database download succeeds.
	private string pendingVersion;

	// Use this for initialization
	void Start () {

		// Load writes the database here, and Show and Clear read from the same folder.
		dbPath = UnityEngine.Application.persistentDataPath + "/test.db";
		dbHandler = new SQLiteDB();

		btn_clear.OnClickAsObservable().Subscribe (_click => {
			// Without a stored version the default "__NONE__" applies, so the next Load always
			// downloads.
			UnityEngine.PlayerPrefs.DeleteKey("version");

			foreach( var dbpath in Directory.GetFiles(UnityEngine.Application.persistentDataPath, "*.db") )
			{
				print ("dbname: " + dbpath);
				File.Delete(dbpath);
			}

			mProgress.size = 0f;
			mText.text = string.Empty;
			log = string.Empty;

			// Clears Unity's download cache as well as the files.
			UnityEngine.Caching.ClearCache();
		});

		btn_load.OnClickAsObservable().Subscribe (_click => {

			// Turned back on when a database download ends or the version request fails.
			btn_load.interactable = false;

			// The button stays disabled until the request ends in one of the handlers that
			// re-enable it.
			proc_chk_version_download();
		});

		btn_showdb.OnClickAsObservable().Subscribe (_click => {
			if( File.Exists(dbPath) )
			{
				previewDB ( dbPath );
			}
			else
			{
				print ("not found DB");
			}
		});

		doSet_every5sec();
	}

	private void doSet_every5sec()
	{
		var timerSource = Observable.Interval(TimeSpan.FromSeconds(5));
		timerSource.Subscribe (_ => {

		}, () => {

		});
	}


	private void proc_chk_version_download()
	{
		var progress = new ScheduledNotifier<float> ();
		// Reports the fraction of the version download as the scrollbar size.
		var disposable = progress.Subscribe (prog => {
			mProgress.size = prog;
		});

		ObservableWWW.Get (url_version, null, progress)
			.Subscribe ((_version) => {
				// The response must be a JSON object with string keys "localdb" and "url_localdb",
				// since they are read with the dictionary indexer.
				var rootVersion = MiniJSON.Decode(_version) as Dictionary<string, object>;
				// Reset so that a pending value from an earlier Load is never stored in place of
				// this response.
				pendingVersion = null;
				var comp_version = UnityEngine.PlayerPrefs.GetString("version", "__NONE__");

				if( "__NONE__" == comp_version )
				{
					pendingVersion = _version;
					doDownloadDB ( (string)rootVersion["url_localdb"] );
				}
				else
				{
					var comp_version_obj = MiniJSON.Decode(comp_version) as Dictionary<string, object>;

					var localdb = (string)rootVersion["localdb"] ;
					var comp_localdb = (string)comp_version_obj["localdb"];

					// Only localdb is compared, so changes to other fields are stored without a
					// download.
					if(localdb != comp_localdb)
					{
						pendingVersion = _version;
						doDownloadDB ( (string)rootVersion["url_localdb"] );
					}
				}

				// The whole response is stored as received. When a download was started above,
				// it is stored only after that download succeeds.
				if( pendingVersion == null )
					UnityEngine.PlayerPrefs.SetString("version", _version) ;
			}, except_ => {
				// A failed version request re-enables Load so the user can retry.
				btn_load.interactable = true;
			});
	}

	private void doDownloadDB(string url)
	{
		var progress = new ScheduledNotifier<float> ();
		var disposable = progress.Subscribe (prog => {
			mProgress.size = prog;
		});

		// Resets the bar, because the version request may have left it at 1.
		mProgress.size = 0f;

		ObservableWWW.GetAndGetBytes (url, null, progress)
			.Subscribe ((data) => {
				print ("success" );
				print ("download byte Length: " + data.Length );
				
				// Overwrites any existing file at dbPath.
				File.WriteAllBytes ( dbPath, data );

				// The version is saved only after the file is written, so a failed download leaves
				// the old version and the next Load tries again.
				if( pendingVersion != null )
					UnityEngine.PlayerPrefs.SetString("version", pendingVersion) ;

				btn_load.interactable = true;

			}, ex => {
				print (ex.Message);
				btn_load.interactable = true;
			});
	}


	private void previewDB(string path)
	{
		// print values to log to check we have read the database correctly
		try
		{
			// The handler is closed before reopening, so repeated Show clicks don't stack open
			// connections.
			if (dbHandler != null)
			{
				dbHandler.Close();
			}

			// reopen the database
			dbHandler.Open(path);
			SQLiteQuery qr;

			// The database must have an albums table with AlbumId, Title and ArtistId columns.
			string query = "select * from albums";
			qr = new SQLiteQuery(dbHandler, query);

			while (qr.Step())
			{
				var l = string.Format("AlbumId: {0} , Title: {1}, ArtistId: {2}",
						qr.GetInteger("AlbumId"),
						qr.GetString("Title"),
						qr.GetInteger("ArtistId"));

				print (l);
			}

			qr.Release();
			dbHandler.Close();
		}
		catch (Exception e)
		{
			// The error goes into log only and appears in mText at the next print call.
			log += "\nTest Fail with Exception " + e;
			log += "\n on WebPlayer it must give an exception, it's normal.";
		}

	}

	// Update is called once per frame
	void Update () {
	
	}
}
