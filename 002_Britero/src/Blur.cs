using UnityEngine;

/// <summary>
/// The blur image effect on the main camera behind pop-ups. Callers switch it with enabled
/// (UIUtils.SetMainCameraBlur); nothing is drawn here.
/// </summary>
public class Blur : MonoBehaviour
{
}
