/*
 * Draws a running frame-time and FPS readout in the top-left corner from an exponentially smoothed
 * frame delta, so the numbers don't jump every frame.
 */
using UnityEngine;

/// <summary>
/// 显示FPS的
/// </summary>
public class FPSDisplay : MonoBehaviour
{

    float deltaTime = 0.0f;

    void Update()
    {
        // Moves the average 10% of the way toward the latest frame time; e.g. an average of 0.020
        // s and a frame of 0.030 s give 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
