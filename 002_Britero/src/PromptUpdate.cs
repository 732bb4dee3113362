using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prompt prefab's script (UIUtils.ShowPromptMessage): shows the message it is sent with
/// "init" and goes after a short time.
/// </summary>
public class PromptUpdate : MonoBehaviour
{
    private void init(string message)
    {
        Britero.Scene.FindChildObject(gameObject, "txt_prompt").GetComponent<Text>().text = message;
        Destroy(gameObject, 2f);
    }
}
