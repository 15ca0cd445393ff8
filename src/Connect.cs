/*
 * Sends data to a remote server from coroutines hosted on a singleton component. sendBackup posts
 * a keyed backup string, and sendLog posts the device model with a log message and stack trace.
 * The instance getter reuses a Connect already in the scene or creates one that survives scene
 * loads, and that component hosts the coroutines.
 */
using System.Collections;
using UnityEngine;

public class Connect : MonoBehaviour {
    public static string playerId = string.Empty;

    private static Connect _instance;
    public static Connect instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<Connect>();
                if (_instance == null) {
                    GameObject gO = new GameObject();
                    DontDestroyOnLoad(gO);
                    _instance = gO.AddComponent<Connect>();
                }
            }
            return _instance;
        }
    }

    private string loggerURL = "https://logs.example/Games/ZalaziumProject/log.php";
    private string backupURL = string.Empty;

    public void sendBackup(string backup) {
        StartCoroutine(sendBackupToServer(backup));
    }

    IEnumerator sendBackupToServer(string backup) {
        WWWForm form = new WWWForm();
        form.AddField("key", "YOUR_BACKUP_KEY");

        form.AddField("backup", backup);

        // backupURL stays empty.
        WWW www = new WWW(backupURL, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
        }
    }

    public void sendLog(string log, string trace) {
        StartCoroutine(_sendLog(log, trace));
    }

    IEnumerator _sendLog(string log, string trace) {
        WWWForm form = new WWWForm();

        form.AddField("name", SystemInfo.deviceModel);
        form.AddField("log", log);
        form.AddField("trace", trace);

        WWW www = new WWW(loggerURL, form);
        // The response is awaited and then dropped; nothing is handed back to sendLog's caller.
        yield return www;
    }

  }
