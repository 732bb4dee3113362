// Stand-in for the UniWebView plug-in's web view component (a native browser laid over the game).
// There is no browser here: Load fetches the page at url over HTTP, and when it has come, the view
// reports it loaded (currentUrl, OnLoadComplete, a log line). Nothing is drawn.
using System.Collections;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public event LoadCompleteDelegate OnLoadComplete;

    public string url;

    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

    /// <summary>The address of the page loaded last ("" before one has loaded).</summary>
    public string currentUrl { get; private set; } = "";

    public void Load()
    {
        StopAllCoroutines();
        StartCoroutine(LoadPage(url));
    }

    IEnumerator LoadPage(string address)
    {
        var www = new WWW(address);
        yield return www;
        if (www.error == null) currentUrl = address;
        Debug.Log("UniWebView " + (www.error == null ? "loaded " : "failed to load ") + address);
        if (OnLoadComplete != null) OnLoadComplete(this, www.error == null, www.error);
    }

    public void Stop() { StopAllCoroutines(); }

    public void Hide() { }

    public void SetShowSpinnerWhenLoading(bool show) { }

    public void SetTransparentBackground(bool transparent) { }
}
