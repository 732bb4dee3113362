using UnityEngine;

/// <summary>
/// 自动飘出字体
/// </summary>
public class FloatText : MonoBehaviour
{
    /// <summary>
    /// Intended as an animation event at the end of the float animation. It destroys the whole text
    /// object.
    /// </summary>
    void OnAnimEnd()
    {
        Destroy(gameObject);
    }
}
