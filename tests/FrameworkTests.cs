/*
 * Tests of framework pieces driven through the shared TestHost: the watch advanced by host frames,
 * the event system's listener bookkeeping, a hold button's pointer events fired by host commands,
 * and the scene manager's history stack and entry-animation options. The watch and the scene
 * manager are singletons that every later test also uses. Tests that change them put them back in
 * finally blocks, so the next test starts from the time of day or from a fresh host.
 */
using System.Collections.Generic;
using Britero.Core;
using Britero;
using UnityEngine;
using UnityEngine.UI;
using Example;
using Xunit;

namespace Britero.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void EngineOnUIRootAdvancesTheWatchEachFrame()
        {
            // Fetching the shared host first; the assertion then requires the engine singleton to
            // exist.
            Host host = TestHost.Instance;
            Assert.NotNull(Engine.Instance);
            // 3600000 ms is exactly one hour, so the formatted time below reads 01:00 plus the
            // seconds waited.
            Watch.Instance.Reinit(3600000);
            try
            {
                host.Wait(1.1f);
                // 33 frames of 1/30 s, the fractions of a millisecond carried from frame to frame.
                Assert.Equal(3600000 + 1100, Watch.Instance.TimeStamp);
                // 3601100 ms formats as hours, minutes and seconds; the extra 100 ms do not show.
                Assert.Equal("01:00:01", Watch.Instance.GetFormattedTime(Watch.Instance.TimeStamp));
                // A stamp 5 ms in the past is expected to give 0, not a negative remaining time.
                Assert.Equal(0, Watch.Instance.GetRemainingTime(Watch.Instance.TimeStamp - 5));
            }
            finally
            {
                // Back to the time of day, as the server's next answer sets it: a later test's
                // pause must not read as hours long and restart the game.
                Watch.Instance.Reinit(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            }
        }

        [Fact]
        public void EventSystemCallsEachHandlerOnceUntilRemoved()
        {
            var calls = new List<object>();
            // One delegate instance, so the second add and the remove below refer to the same
            // handler.
            Britero.EventSystem.EventHandler handler = p => calls.Add(p);
            Britero.EventSystem.Instance.AddEventListener("test_event", handler);
            // Adding the same handler twice must not make it run twice: the expected list holds a
            // single 7.
            Britero.EventSystem.Instance.AddEventListener("test_event", handler);
            Britero.EventSystem.Instance.TriggerEvent("test_event", 7);
            // After removal the trigger with 8 reaches no handler, so 8 never enters the list.
            Britero.EventSystem.Instance.RemoveEventListener("test_event", handler);
            Britero.EventSystem.Instance.TriggerEvent("test_event", 8);
            Assert.Equal(new object[] { 7 }, calls);
        }

        [Fact]
        public void HoldButtonReportsPressAndReleaseOnlyWhileInteractable()
        {
            Host host = TestHost.Instance;
            // A RectTransform lets the button sit under the UI canvas found by name on the next
            // line.
            var go = new GameObject("btn_hold_test", typeof(RectTransform));
            go.transform.SetParent(GameObject.Find("Canvas").transform, false);
            HoldButton button = go.AddComponent<HoldButton>();
            var events = new List<string>();
            button.onPointerDown.AddListener(() => events.Add("down"));
            button.onPointerUp.AddListener(() => events.Add("up"));
            button.onClick.AddListener(() => events.Add("click"));

            // The host returns an empty string when the command succeeds; one click is expected to
            // fire down, up and click in that order.
            Assert.Equal("", host.Execute("click btn_hold_test"));
            // Once not interactable, the second click must add nothing, so the list still ends
            // after the first three events.
            button.interactable = false;
            host.Execute("click btn_hold_test");
            // Unity destroys objects at the end of a frame, so one host frame runs to remove the
            // button before the next test.
            Object.Destroy(go);
            host.Frame();

            Assert.Equal(new[] { "down", "up", "click" }, events);
        }
    }
}

namespace Britero.Tests
{
    public class SceneManagerTests
    {
        /// <summary>
        /// The history key lists scene names newest first, joined by underscores, as the assertions
        /// below show.
        /// </summary>
        static string History() { return SceneManager.Instance.GetCurrentHistoryKey(); }

        [Fact]
        public void HistoryFollowsChangeBackAndPush()
        {
            // A fresh host gives a known scene stack; the finally block restarts again so the
            // stack left here does not leak into later tests.
            TestHost.Restart();
            SceneManager manager = SceneManager.Instance;
            try
            {
                // The history is emptied so that the key below starts from StartScene alone.
                manager.ClearHistroy();
                manager.ChangeToScene("StartScene");
                manager.ChangeToScene("LoginScene");
                manager.ChangeToScene("RegisterScene");
                Assert.Equal("RegisterScene_LoginScene_StartScene", History());

                // Going back drops the newest entry and makes the entry below it current again.
                manager.GoBack();
                Assert.IsType<LoginScene>(manager.CurrentScene);
                Assert.Equal("LoginScene_StartScene", History());

                manager.ChangeToScene("RegisterScene");
                // BackToScene unwinds everything above StartScene, leaving it as the only entry.
                manager.BackToScene("StartScene");
                Assert.Equal("StartScene", History());

                manager.ChangeToScene("LoginScene");
                // Unwinds to StartScene, then changes to ServerList, so LoginScene is gone:
                // "ServerList_StartScene".
                manager.BackToAndChangeToScene("StartScene", "ServerList");
                Assert.Equal("ServerList_StartScene", History());
                // The list form changes to each scene in order, so the last one, ModifyPwdScene,
                // ends up newest.
                manager.BackToAndChangeToScene("StartScene", new List<string> { "LoginScene", "ModifyPwdScene" });
                Assert.Equal("ModifyPwdScene_LoginScene_StartScene", History());

                // A pushed scene sits above the current scene; popping it makes the current scene
                // the top again without changing it.
                Scene pushed = manager.PushScene("MessageBox");
                Assert.Same(pushed, manager.GetTopScene());
                manager.PopScene();
                Assert.Same(manager.CurrentScene, manager.GetTopScene());
                Assert.IsType<ModifyPwdScene>(manager.CurrentScene);
            }
            finally
            {
                TestHost.Restart();
            }
        }

        [Fact]
        public void AnimOptionChoosesOrSkipsTheEntryClip()
        {
            TestHost.Restart();
            try
            {
                // The option string uses name=value pairs joined by "&"; anim=none is expected to
                // skip the "in" clip.
                SceneManager.Instance.ChangeToScene("LoginScene", "anim=none&from=test");
                // This animator is read again after the later scene changes.
                Animator animator = SceneManager.Instance.CurrentScene.RootObject.GetComponent<Animator>();
                Assert.False(animator.GetCurrentAnimatorStateInfo(0).IsName("in"));
                SceneManager.Instance.ChangeToScene("StartScene");
                // Leading "&" separators are expected to be ignored; anim=page_in picks the
                // page_in clip instead of the default.
                SceneManager.Instance.ChangeToScene("LoginScene", "&&anim=page_in");
                Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("page_in"));
            }
            finally
            {
                TestHost.Restart();
            }
        }
    }
}
