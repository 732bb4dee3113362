/*
 * Request starts DownloadCoroutine on Britero.Engine's instance, so the download runs across
 * frames. The handler is called from that coroutine once the download ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads a file with WWW. The handler gets (null, bytes) on success and (error, null) on
/// failure.
/// </summary>
public class HttpDownloadUtils
{
    public delegate void DownloadHandler(string message, byte[] data);

    /// <summary>
    /// Created on the first use of Instance and kept after that.
    /// </summary>
    private static HttpDownloadUtils s_instance;

    private HttpDownloadUtils()
    {
    }

    public static HttpDownloadUtils Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new HttpDownloadUtils();
            }
            return s_instance;
        }
    }

    public void Request(string url, DownloadHandler handler)
    {
        Britero.Engine.Instance.StartCoroutine(DownloadCoroutine(url, handler));
    }

    private IEnumerator DownloadCoroutine(string url, DownloadHandler handler)
    {
        GameUtils.Log("download: " + url);
        WWW www = new WWW(url);
        // Resumes once the WWW request has finished, whether it succeeded or failed.
        yield return www;

        // A non-null error means failure; the bytes are read only otherwise.
        if (www.error != null)
        {
            handler(www.error, null);
        }
        else
        {
            handler(null, www.bytes);
        }
    }
}
