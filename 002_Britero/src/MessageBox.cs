/*
 * One-button popup whose message, button label and confirm action come from Init rather than the
 * Enter data, so Init must be called after Create. Enter moves the box to the end of its parent's
 * children, and DidOut hides it after Exit has set the "out" trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Britero;

public class MessageBox : Scene
{
	private Text m_txtContent;
    private Text m_txtButton;
	private Button m_btnOK;
	
	public MessageBox()
	{
        this.CacheGroupName = "global";
    }

	public override GameObject Create()
	{
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/messageBox");

        this.m_txtContent = FindChildObject("txt_content").GetComponent<Text>();
        this.m_btnOK = FindChildObject("btn_confirm").GetComponent<Button>();
        this.m_txtButton = FindChildObject("txt_button").GetComponent<Text>();

        return RootObject;
    }
    
    public void Init(string message, string buttonText, UnityAction confirmDelegate)
    {
        this.m_txtContent.text = message;
        this.m_txtButton.text = buttonText;

        // Listeners are cleared before adding, so repeated Init calls on the same box keep only
        // the latest confirm action. The box pops itself before that action runs.
        if (m_btnOK != null)
        {
            m_btnOK.onClick.RemoveAllListeners();
            m_btnOK.onClick.AddListener(delegate
            {
                Britero.SceneManager.Instance.PopScene();
                
                if(confirmDelegate != null)
                {
                    confirmDelegate.Invoke();
                }
            });
        }
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // The last sibling is drawn on top within its parent, so the box covers popups opened
        // earlier on the same canvas.
        this.RootObject.transform.SetAsLastSibling();
    }

    public override void Exit()
	{
        this.act.SetTrigger("out");
    }

	public override void DidIn()
    {

    }

    public override void DidOut()
    {
        this.Hide();
    }
}
