/*
 * Settings screen that toggles background music and sound effects and shows the current server and
 * nickname. It also opens the notice and gift exchange popups, opens CSUrl and logs out. The
 * toggle handlers flip AudioManager flags and call RefreshData, which redraws labels and icons
 * from those flags. They also set m_needSavePrefs, so Exit writes PlayerPrefs to disk once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingScene : Britero.Scene {
    private Text m_strSystemSet;
    private Button m_btnBack;
    private Image m_imgMusicIcon;
    private Button m_btnSwitchMusic;
    private Text m_txtSwitchMusic;
    private Image m_imgSfxIcon;
    private Button m_btnSwitchSfx;
    private Text m_txtSwitchSfx;
    private Button m_btnOpenNotice;
    private Image m_imgSupportStaffIcon;
    private Button m_btnGo;
    private Button m_btnExchange;
    private Text m_txtServerName;
    private Text m_txtUserName;
    private Button m_btnLogout;
    /// <summary>
    /// Set by any toggle since Enter; Exit saves PlayerPrefs only when it is true, then clears it.
    /// </summary>
    private bool m_needSavePrefs;
    public SettingScene() : base() {
        CacheGroupName = "global";
    }
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Other/system_set");
        m_strSystemSet = FindChildObject("str_system_set").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_imgMusicIcon = FindChildObject("img_music_icon").GetComponent<Image>();
        m_btnSwitchMusic = FindChildObject("btn_switch_music").GetComponent<Button>();
        m_txtSwitchMusic = FindChildObject("txt_switch_music").GetComponent<Text>();
        m_imgSfxIcon = FindChildObject("img_sfx_icon").GetComponent<Image>();
        m_btnSwitchSfx = FindChildObject("btn_switch_sfx").GetComponent<Button>();
        m_txtSwitchSfx = FindChildObject("txt_switch_sfx").GetComponent<Text>();
        m_btnOpenNotice = FindChildObject("btn_open_notice").GetComponent<Button>();
        m_imgSupportStaffIcon = FindChildObject("img_support_staff_icon").GetComponent<Image>();
        m_btnGo = FindChildObject("btn_go").GetComponent<Button>();
        m_btnExchange = FindChildObject("btn_exchange").GetComponent<Button>();
        m_txtServerName = FindChildObject("txt_server_name").GetComponent<Text>();
        m_txtUserName = FindChildObject("txt_user_name").GetComponent<Text>();
        m_btnLogout = FindChildObject("btn_logout").GetComponent<Button>();
        // The title colour is forced to black in code, overriding the prefab's colour.
        m_strSystemSet.color = Color.black;
        AddButtonAction(m_btnBack, () => {
            Britero.SceneManager.Instance.GoBack();
        });
        AddButtonAction(m_btnSwitchMusic, OnSwitchMusic);
        AddButtonAction(m_btnSwitchSfx, OnSwitchSfx);
        AddButtonAction(m_btnOpenNotice, OnOpenNotice);
        AddButtonAction(m_btnGo, OnGoGM);
        AddButtonAction(m_btnExchange, OnExchange);
        AddButtonAction(m_btnLogout, OnLogout);
        return RootObject;
    }
    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        Britero.SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);
        // Cleared on each entry, so only toggles made during this visit trigger a save.
        m_needSavePrefs = false;
        RefreshData();
    }
    public override void Exit() {
        if (m_needSavePrefs) {
            m_needSavePrefs = false;
            PlayerPrefs.Save();
        }
        act.SetTrigger("out");
    }
    /// <summary>
    /// Reads all displayed state from AudioManager and current game data rather than from stored
    /// fields, so it can be called again after any toggle.
    /// </summary>
    public void RefreshData(){
        if (AudioManager.Instance.IsEnableBgm) {
            m_txtSwitchMusic.text = TextData.Instance["has_opened"];
            m_imgMusicIcon.sprite = UIUtils.GetUISprite("icon_music_open");
        } else {
            m_txtSwitchMusic.text = TextData.Instance["not_opened"];
            m_imgMusicIcon.sprite = UIUtils.GetUISprite("icon_music_close");
        }
        if (AudioManager.Instance.IsEnableSfx) {
            m_txtSwitchSfx.text = TextData.Instance["has_opened"];
            m_imgSfxIcon.sprite = UIUtils.GetUISprite("icon_sound_open");
        } else {
            m_txtSwitchSfx.text = TextData.Instance["not_opened"];
            m_imgSfxIcon.sprite = UIUtils.GetUISprite("icon_sound_close");
        }
        var serverData = DraroMex.AppCenter.Instance.CurrentServer;
        // Without a current server the label is blanked; otherwise the format receives the
        // sub-server id, then the name.
        if (serverData != null) {
            m_txtServerName.text = string.Format(TextData.Instance["server_name_fmt"], serverData["subServerId"], serverData["name"]);
        }else {
            m_txtServerName.text = string.Empty;
        }
        m_txtUserName.text = GameData.Instance.MyPlayerData.mPlayerInfo.nickName;
    }
    private void OnSwitchMusic() {
        var isEnableBgm = AudioManager.Instance.IsEnableBgm;
        // The flag is flipped before RefreshData so the label and icon show the new state; for
        // example, music on becomes "not_opened" with the close icon.
        AudioManager.Instance.IsEnableBgm = !isEnableBgm;
        RefreshData();
        m_needSavePrefs = true;
    }
    private void OnSwitchSfx() {
        var isEnableSfx = AudioManager.Instance.IsEnableSfx;
        AudioManager.Instance.IsEnableSfx = !isEnableSfx;
        RefreshData();
        m_needSavePrefs = true;
    }
    private void OnLogout(){
        Game.Instance.ExitToSplash();
    }
    private void OnGoGM(){
        // Hands CSUrl to Application.OpenURL, which opens it outside the game.
        Application.OpenURL(DraroMex.AppCenter.Instance.CSUrl);
    }
    private void OnOpenNotice(){
        // Pushes the notice popup, which first shows any overview pages not yet seen.
        Britero.SceneManager.Instance.PushScene("NoticeScene", null, null, true);
    }
    private void OnExchange(){
        Britero.SceneManager.Instance.PushScene("GiftExchangeScene", null, null, true);
    }
}
