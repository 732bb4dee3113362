/*
 * Drives one tutorial dialog board. Init unpacks a six-element parameter array, shows the avatar
 * on the chosen side with the dialog text, and makes the whole board a button. A click stores the
 * callback and either plays the out animation or finishes at once. Finishing runs the callback and
 * destroys the board.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialDialogUpdate : MonoBehaviour
{

    private UnityEngine.Events.UnityAction m_action;

    // ["action","dialog","avatar","side","in","out"]    
    public void Init(object[] param)
    {
        // Elements are read by position with direct casts, so param must hold an action, three
        // strings and two ints in that order.
        UnityAction action = (UnityAction)param[0];
        string dialog = (string)param[1];
        string avatar = (string)param[2];
        int side = (int)param[3];
        int inAnim = (int)param[4];
        int isPlayOut = (int)param[5];

        var imgNpc = Britero.Scene.FindChildObject(gameObject, "img_npc_avatar").GetComponent<Image>();
        var imgNpc2 = Britero.Scene.FindChildObject(gameObject, "img_npc_avatar2").GetComponent<Image>();
        // Side 0 shows the first avatar image and side 1 the second. Any other value hides both.
        imgNpc.gameObject.SetActive(side == 0);
        imgNpc2.gameObject.SetActive(side == 1);

        imgNpc.sprite = UIUtils.GetAvaterSprite(avatar);

        imgNpc2.sprite = UIUtils.GetAvaterSprite(avatar);

        var txtDialog = Britero.Scene.FindChildObject(gameObject, "txt_dialog").GetComponent<Text>();
        txtDialog.text = dialog;
        Button btnConfirm = gameObject.GetComponent<Button>();
        Britero.Scene.AddButtonAction(btnConfirm, ()=>
        {
            // The callback is stored only when the board is clicked, so OnAnimationEnd runs it
            // only after a click.
            m_action = action;
            Out(isPlayOut==1);
        });


        In(inAnim==1);
    }

    private void In(bool playAnimation)
    {
        Animator act = gameObject.GetComponent<Animator>();
        // When no entry animation is wanted, the animator jumps straight to the default in state.
        if (!playAnimation)
        {
            act.Play("Pan_teaching_board_default_in");
        }
    }

    private void Out(bool playAnimation)
    {
        // With animation, the "Out" trigger is fired and OnAnimationEnd is left to run later.
        // Without animation, the board finishes immediately.
        if (playAnimation)
        {
            Animator act = gameObject.GetComponent<Animator>();
            act.SetTrigger("Out");
        }
        else
        {
            OnAnimationEnd();
        }
    }

    private void OnAnimationEnd()
    {
        if (m_action != null)
        {
            m_action();
        }
        Destroy(gameObject);
    }
}
