/*
 * Declares the lifecycle contract for activity pages and the callback used when an activity is
 * selected.
 */
using UnityEngine;
using DraroMex;
using LitJson;

public interface IGameActivityPage
{
    void Create(GameObject rootObj, Britero.Scene scene);
    void Enter();
    void Exit();
    void Show();
    void Hide();
}

public delegate void OnSelectActivity(GameActivity activity);
