/*
 * Popup that shows overview web pages not yet seen and then the server notice. Enter and DidIn
 * test the same condition: if overviews are unseen and the player has any, the button says "known"
 * and the pages are shown one by one; otherwise only the notice loads. DidIn also places the web
 * view over the content area by converting its canvas rectangle into screen-pixel insets. Exit
 * stops and hides the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoticeScene : Britero.Scene {
    private GameObject m_content;
    private UniWebView m_webView;
    private Text m_txtConfirm;
    public NoticeScene() : base() {
        CacheGroupName = "global";
    }
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Other/notice");
        m_txtConfirm = FindChildObject("str_confirm").GetComponent<Text>();
        m_content = FindChildObject("content");
        m_webView = m_content.GetComponent<UniWebView>();
        AddButtonAction("btn_confirm", OnConfirm);
        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        // notice -> overview1 -> overview2 -> ... -> notice
        // overviews are only shown once.
        if (!Game.Instance.HasShowOverviewNotice && GameData.Instance.MyPlayerData.mActOverviewDataList.mAvaliabelUrls.Count > 0) {
            m_txtConfirm.text = TextData.Instance["known"];
        }else {
            m_txtConfirm.text = TextData.Instance["confirm"];
        }
    }
    public override void DidIn() {
        // Get UI params
        // UI anchor is placed at center of canvas, and y-axis has opposite direction
        var canvasRect = Game.Instance.PopupCanvasObject.GetComponent<RectTransform>();
        var canvasWidth = canvasRect.sizeDelta.x;
        var canvasHeight = canvasRect.sizeDelta.y;
        var contentRect = m_content.GetComponent<RectTransform>();
        var anchorCenterX = contentRect.anchoredPosition.x;
        var anchorCenterY = contentRect.anchoredPosition.y;
        var contentWidth = contentRect.rect.width;
        var contentHeight = contentRect.rect.height;
        // uiLeftX and uiRightX are the content's left and right edges measured from the canvas
        // left; uiLeftY and uiRightY are its top and bottom edges measured from the canvas top.
        // Example: a 1280x720 canvas with content at (0, 40) sized 800x400 gives x from 240 to
        // 1040 and y from 120 to 520.
        var uiLeftX = anchorCenterX - contentWidth / 2 + canvasWidth / 2;
        var uiLeftY = -anchorCenterY - contentHeight / 2 + canvasHeight / 2;
        var uiRightX = anchorCenterX + contentWidth / 2 + canvasWidth / 2;
        var uiRightY = -anchorCenterY + contentHeight / 2 + canvasHeight / 2;
        var camera = Game.Instance.MainCamera.GetComponent<Camera>();
        // Dividing by the canvas size gives viewport fractions, about (0.19, 0.17) in the example,
        // which the camera turns into pixel positions.
        var viewportLeftBottom = camera.ViewportToScreenPoint(new Vector3(uiLeftX / canvasWidth, uiLeftY / canvasHeight, 0));
        var viewportRightTop = camera.ViewportToScreenPoint(new Vector3(uiRightX / canvasWidth, uiRightY / canvasHeight, 0));
        m_webView.SetShowSpinnerWhenLoading(false);
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            m_webView.SetTransparentBackground(true);
            float retinaFactor = 1; // Default for standard iPhone view
            if (UniWebViewHelper.RunningOnRetinaIOS())
                retinaFactor = 2; // For retina iOS, use 2;
            // The four insets are the pixel gaps above, left of, below and right of the content;
            // on retina iOS each is halved.
            m_webView.insets = new UniWebViewEdgeInsets(
                (int)(viewportLeftBottom.y / retinaFactor),
                (int)(viewportLeftBottom.x / retinaFactor),
                (int)((camera.pixelHeight - viewportRightTop.y) / retinaFactor),
                (int)((camera.pixelWidth - viewportRightTop.x) / retinaFactor)
            );
        }else
        {
            m_webView.insets = new UniWebViewEdgeInsets(
                (int)viewportLeftBottom.y,
                (int)viewportLeftBottom.x,
                (int)(camera.pixelHeight - viewportRightTop.y),
                (int)(camera.pixelWidth - viewportRightTop.x)
            );
        }
        // With overviews pending, display starts at index 0, and ShowOverviewUrl chains the rest
        // through the confirm button.
        if (!Game.Instance.HasShowOverviewNotice && GameData.Instance.MyPlayerData.mActOverviewDataList.mAvaliabelUrls.Count > 0) {
            ShowOverviewUrl(0);
        }else {
            ShowNoticeUrl();
        }
    }
    public override void Exit() {
        m_webView.Stop();
        m_webView.Hide();
        act.SetTrigger("out");
    }
    private void ShowNoticeUrl() {
        m_txtConfirm.text = TextData.Instance["confirm"];
        AddButtonAction("btn_confirm", OnConfirm);
        m_webView.url = (string)DraroMex.AppCenter.Instance.CurrentServer["noticeUrl"];
        // No page is loaded when the server entry is empty or "-1", but the button still closes
        // the popup.
        if (m_webView.url != "" && m_webView.url != "-1") {
            m_webView.Load();
        }
    }
    private void ShowOverviewUrl(int index) {
        m_txtConfirm.text = TextData.Instance["known"];
        var overviewUrls = GameData.Instance.MyPlayerData.mActOverviewDataList.mAvaliabelUrls;
        m_webView.url = overviewUrls[index];
        m_webView.Load();
        var next_index = index + 1;
        // Each press advances one page; after the last page the flag is set so later visits skip
        // overviews. Example with two URLs: index 0, then 1, then next_index 2 is not below 2, so
        // the notice loads.
        AddButtonAction("btn_confirm", () => {
            if (next_index < overviewUrls.Count) {
                ShowOverviewUrl(next_index);
            }else {
                Game.Instance.HasShowOverviewNotice = true;
                ShowNoticeUrl();
            }
        });
    }
    public void OnConfirm(){
        Britero.SceneManager.Instance.PopScene(false);
    }
}
