/*
 * Finds resource files whose stored version differs from a downloaded manifest and downloads them
 * one at a time. CheckResourceUpdate takes the first ResourceUpdate entry from AppCenter, seeds
 * the persistent rc file from a bundled asset if missing, reuses or downloads the local rc file
 * after an MD5 check, and compares the two into m_downloadFileList. Its callback says whether that
 * list is non-empty. StartUpdateResource must follow that callback, since it reads m_localRcJson
 * and the list; each file is checked by MD5, LZMA-decompressed, written and recorded in the
 * persistent rc file. Both phases share m_retryCount.
 */
using LitJson;
using DraroMex;
using Britero.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public class ResourceUpdateManager {
    /// <summary>
    /// Receives true only when at least one file needs downloading; a missing update entry or too
    /// many failed manifest checks give false.
    /// </summary>
    public delegate void CheckResourceUpdateCallback(bool isNeedUpdate);
    /// <summary>
    /// Gets the index about to be handled and the list size, ending with count, count.
    /// </summary>
    public delegate void ResourceUpdateProgressCallback(int index, int count);

    private static ResourceUpdateManager s_instance;
    /// <summary>
    /// Persistent rc file: files already stored and their MD5s, rewritten after each downloaded
    /// file.
    /// </summary>
    private static readonly string rcFileName = "___rc.json";
    /// <summary>
    /// Local rc file: the latest downloaded manifest, with the URL prefix uh and the wanted files.
    /// </summary>
    private static readonly string localRcFileName = "___localRc.json";
    /// <summary>
    /// Appended to the manifest bytes before hashing, so the expected md5 covers the manifest plus
    /// this string.
    /// </summary>
    private static readonly string rcMd5Secret = "RC_SECRET_PLACEHOLDER";
    private string m_persistentRcFileName;
    private string m_localRcFileName;
    private CheckResourceUpdateCallback m_checkResourceUpdateCallback;
    private JsonData m_persistentRcJson;
    private JsonData m_localRcJson;
    /// <summary>
    /// Local rc entries (file, md5, size) to download; failed entries are moved to the end during
    /// an update.
    /// </summary>
    private List<JsonData> m_downloadFileList;
    /// <summary>
    /// Downloads that failed in a row; at kMaxRetryCount the update is given up and the game goes
    /// on with the resources it has.
    /// </summary>
    private const int kMaxRetryCount = 3;
    private int m_retryCount;

    private ResourceUpdateManager() {
        this.m_persistentRcFileName = Application.persistentDataPath + "/" + rcFileName;
        this.m_localRcFileName = Application.persistentDataPath + "/" + localRcFileName;
        this.m_downloadFileList = new List<JsonData>();
    }

    public static ResourceUpdateManager Instance {
        get {
            if (s_instance == null) {
                s_instance = new ResourceUpdateManager();
            }
            return s_instance;
        }
    }

    public void CheckResourceUpdate(CheckResourceUpdateCallback callback) {
        m_checkResourceUpdateCallback = callback;
        // Resetting here gives the manifest check its own full set of attempts.
        m_retryCount = 0;

        JsonData resourceUpdateJsonData = AppCenter.Instance.ResourceUpdate;
        // With no update entry the callback reports false at once and no file is touched.
        if (resourceUpdateJsonData == null || resourceUpdateJsonData.Count <= 0) {
            m_checkResourceUpdateCallback.Invoke(false);
            return;
        }

        CheckPersistentRcFile();
        CheckLocalRcFile();
    }

    public void StartUpdateResource(UnityAction callback, ResourceUpdateProgressCallback progressCallback) {
        m_retryCount = 0;
        // uh is the URL prefix joined to each file name; downloading starts at index 0.
        UpdateResource(m_downloadFileList, (string)m_localRcJson["uh"], 0, m_persistentRcJson, callback, progressCallback);
    }

    public float GetTotalUpdateSize() {
        float total = 0;
        for (int i = 0; i < m_downloadFileList.Count; ++i) {
            total += (int)m_downloadFileList[i]["size"];
        }
        // Sums the entries' size fields and divides by 1,000,000: sizes 1,500,000 and 1,000,000
        // return 2.5.
        return total / 1000000;
    }

    private void CheckPersistentRcFile() {
        if (!File.Exists(m_persistentRcFileName)) {
            // Split drops the extension because Resources.Load takes a path without one; if the
            // asset is absent nothing is written.
            TextAsset textAsset = Resources.Load<TextAsset>("_android/" + rcFileName.Split('.')[0]);
            if (textAsset != null) {
                SaveFile.Save(m_persistentRcFileName, textAsset.text);
            }
        }
    }

    private void CheckLocalRcFile() {
        JsonData resourceUpdateJsonData = AppCenter.Instance.ResourceUpdate;
        bool needCheckRc = true;
        // A stored local rc file is reused only when its bytes plus the secret hash to the md5
        // from AppCenter.
        if (File.Exists(m_localRcFileName)) {
            byte[] data = LoadBinFile(m_localRcFileName);
            byte[] rcData = new byte[data.Length + rcMd5Secret.Length];
            Array.Copy(data, 0, rcData, 0, data.Length);
            Array.Copy(System.Text.Encoding.Default.GetBytes(rcMd5Secret), 0, rcData, data.Length, rcMd5Secret.Length);
            string md5 = HttpUtils.Md5Sum(rcData);
            string md5Check = (string)resourceUpdateJsonData[0]["md5"];
            needCheckRc = !md5.Equals(md5Check);
        }

        if (needCheckRc) {
            string md5 = (string)resourceUpdateJsonData[0]["md5"];
            string url = (string)resourceUpdateJsonData[0]["url"];
            // The download is hashed the same way and saved only on a match; a mismatch or an
            // error message counts as a failed attempt.
            HttpDownloadUtils.Instance.Request(url, (string message, byte[] data) => {
                if (message == null) {
                    byte[] rcData = new byte[data.Length + rcMd5Secret.Length];
                    Array.Copy(data, 0, rcData, 0, data.Length);
                    Array.Copy(System.Text.Encoding.Default.GetBytes(rcMd5Secret), 0, rcData, data.Length, rcMd5Secret.Length);
                    string newMd5 = HttpUtils.Md5Sum(rcData);
                    if (newMd5.Equals(md5)) {
                        // Clean
                        SaveFile.Delete(m_localRcFileName);
                        SaveFile.Save(m_localRcFileName, data);
                        GenerateDownloadFileList();
                    } else {
                        Debug.Log("download rc: md5 check filed");
                        RetryCheckLocalRcFile();
                    }
                } else {
                    Debug.Log("download rc: " + message);
                    RetryCheckLocalRcFile();
                }
            });
        } else {
            GenerateDownloadFileList();
        }
    }

    /// <summary>
    /// A failed check or download of the list retries until kMaxRetryCount, then reports no update.
    /// </summary>
    private void RetryCheckLocalRcFile() {
        // The count is raised before the test: the first check and two retries run, and the third
        // failure reports false.
        if (++m_retryCount < kMaxRetryCount) {
            CheckLocalRcFile();
        } else {
            m_checkResourceUpdateCallback.Invoke(false);
        }
    }

    /// <summary>
    /// Reloads both rc files from disk, so the maps reflect what CheckLocalRcFile just saved.
    /// </summary>
    private void GenerateDownloadFileList() {
        // Make persistent list
        m_persistentRcJson = LoadJsonFile(m_persistentRcFileName);
        m_localRcJson = LoadJsonFile(m_localRcFileName);

        JsonData persistentRcContentJson = m_persistentRcJson["content"];
        JsonData localRcContentJson = m_localRcJson["content"];
        Dictionary<string, string> persistenFileMap = new Dictionary<string, string>();
        for (int i = 0; i < persistentRcContentJson.Count; ++i) {
            persistenFileMap.Add((string)persistentRcContentJson[i]["file"], (string)persistentRcContentJson[i]["md5"]);
        }

        // Compare
        m_downloadFileList.Clear();
        for (int i = 0; i < localRcContentJson.Count; ++i) {
            string fileName = (string)localRcContentJson[i]["file"];
            string fileMd5 = (string)localRcContentJson[i]["md5"];
            bool needDownload = true;
            // A local entry is queued when the persistent rc file lacks that file or lists another
            // MD5; files only in the persistent rc file are ignored.
            if (persistenFileMap.ContainsKey(fileName)) {
                needDownload = !persistenFileMap[fileName].Equals(fileMd5);
            }
            if (needDownload) {
                m_downloadFileList.Add(localRcContentJson[i]);
            }
        }

        m_checkResourceUpdateCallback.Invoke(m_downloadFileList.Count > 0);
    }

    /// <summary>
    /// Works through the list recursively, starting the next step from each download callback, so
    /// one request is in flight at a time.
    /// </summary>
    private void UpdateResource(List<JsonData> downloadFileList, string uh, int index,
        JsonData persistentRcJson, UnityAction callback, ResourceUpdateProgressCallback progressCallback) {
        // step progress callback
        progressCallback.Invoke(index, downloadFileList.Count);

        // Reached after the last file, and also with an empty list, after progress reports count
        // of count.
        if (downloadFileList.Count <= index) {
            callback.Invoke();
            return;
        }

        string fileName = (string)downloadFileList[index]["file"];
        string md5 = (string)downloadFileList[index]["md5"];

        // An entry whose path resolves outside persistentDataPath, such as one going up with "..",
        // is logged and skipped without counting as a failure.
        if (!IsInsideFolder(Application.persistentDataPath, Application.persistentDataPath + "/" + fileName)) {
            Debug.Log("download " + fileName + ": invalid file path");
            UpdateResource(downloadFileList, uh, index + 1, persistentRcJson, callback, progressCallback);
            return;
        }

        HttpDownloadUtils.Instance.Request(uh + fileName, (string message, byte[] data) => {
            bool needDownloadNext = false;
            if (message == null) {
                // Here the hash covers the raw downloaded bytes with no secret, and the file is
                // decompressed only after the check passes.
                string newMd5 = HttpUtils.Md5Sum(data);
                if (newMd5.Equals(md5)) {
                    byte[] newData = Utils.DecompressLZMA(data);

                    string path = Application.persistentDataPath + "/" + fileName;
                    SaveFile.Delete(path);
                    SaveFile.Save(path, newData);
                    // Records the compressed download length and md5, so the next comparison finds
                    // this file matching.
                    UpdatePersistentRcJson(persistentRcJson, data.Length, fileName, md5);
                    // A success resets the count, so only failures in a row end the update.
                    m_retryCount = 0;
                    UpdateResource(downloadFileList, uh, index + 1, persistentRcJson, callback, progressCallback);
                } else {
                    Debug.Log("download " + fileName + ": md5 check filed");
                    needDownloadNext = true;
                }
            } else {
                Debug.Log("download " + fileName + ": " + message);
                needDownloadNext = true;
            }

            if (needDownloadNext) {
                // A failed file moves to the end and the same index is retried, so the others go
                // first; after kMaxRetryCount failures in a row the update stops where it is.
                if (++m_retryCount >= kMaxRetryCount) {
                    // Giving up calls the same completion callback as a full update, so files not
                    // yet fetched stay queued for the next check.
                    callback.Invoke();
                    return;
                }
                // With list a,b,c and b failing at index 1, the list becomes a,c,b and c is tried
                // next at index 1.
                JsonData data1 = downloadFileList[index];
                downloadFileList.RemoveAt(index);
                downloadFileList.Add(data1);

                UpdateResource(downloadFileList, uh, index, persistentRcJson, callback, progressCallback);
            }
        });
    }
    
    /// <summary>
    /// Updates the file's entry or appends one, then rewrites the whole persistent rc file, so
    /// files already done survive an interrupted update.
    /// </summary>
    private void UpdatePersistentRcJson(JsonData persistentRcJson, int size, string fileName, string md5) {
        bool needAdd = true;
        JsonData contentJsonData = persistentRcJson["content"];
        for (int i = 0; i < contentJsonData.Count; ++i) {
            if (fileName.Equals((string)contentJsonData[i]["file"])) {
                contentJsonData[i]["size"] = size;
                contentJsonData[i]["md5"] = md5;
                needAdd = false;
                break;
            }
        }

        if (needAdd) {
            JsonData temp = new JsonData();
            temp["file"] = fileName;
            temp["size"] = size;
            temp["md5"] = md5;
            contentJsonData.Add(temp);
        }

        persistentRcJson["content"] = contentJsonData;
        SaveFile.Delete(m_persistentRcFileName);
        SaveFile.Save(m_persistentRcFileName, Encoding.Default.GetBytes(persistentRcJson.ToJson()));
    }

    private static bool IsInsideFolder(string baseFolder, string path) {
        // Both paths are made absolute, and the base ends in exactly one separator, so a base
        // ending in app does not match a path in app2.
        string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }

    private byte[] LoadBinFile(string fileName) {
        // The whole file is read with a single Read call sized to the stream length.
        using (FileStream fileStream = File.OpenRead(fileName)) {
            byte[] data = new byte[fileStream.Length];
            fileStream.Read(data, 0, (int)fileStream.Length);
            return data;
        }
    }

    private JsonData LoadJsonFile(string fileName) {
        // Bytes are turned into text with Encoding.Default before LitJson parses them.
        return JsonMapper.ToObject(Encoding.Default.GetString(LoadBinFile(fileName)));
    }
}
