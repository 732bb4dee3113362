using UnityEngine;

/// <summary>
/// Transform helpers the UI code calls as members of Transform.
/// </summary>
public static class TransformExtensions
{
    // A UI object's transform is its RectTransform; null for a plain Transform.
    public static RectTransform GetRectTransform(this Transform transform)
    {
        return transform as RectTransform;
    }
}
