using System.Collections.Generic;
using Britero.Core;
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
            Host host = TestHost.Instance;
            Assert.NotNull(Engine.Instance);
            Watch.Instance.Reinit(3600000);
            host.Wait(1.1f);
            // 33 frames of 1/30 s, each cut to whole milliseconds.
            Assert.Equal(3600000 + 33 * 33, Watch.Instance.TimeStamp);
            Assert.Equal("01:00:01", Watch.Instance.GetFormattedTime(Watch.Instance.TimeStamp));
            Assert.Equal(0, Watch.Instance.GetRemainingTime(Watch.Instance.TimeStamp - 5));
        }

        [Fact]
        public void EventSystemCallsEachHandlerOnceUntilRemoved()
        {
            var calls = new List<object>();
            Britero.EventSystem.EventHandler handler = p => calls.Add(p);
            Britero.EventSystem.Instance.AddEventListener("test_event", handler);
            Britero.EventSystem.Instance.AddEventListener("test_event", handler);
            Britero.EventSystem.Instance.TriggerEvent("test_event", 7);
            Britero.EventSystem.Instance.RemoveEventListener("test_event", handler);
            Britero.EventSystem.Instance.TriggerEvent("test_event", 8);
            Assert.Equal(new object[] { 7 }, calls);
        }

        [Fact]
        public void HoldButtonReportsPressAndReleaseOnlyWhileInteractable()
        {
            Host host = TestHost.Instance;
            var go = new GameObject("btn_hold_test", typeof(RectTransform));
            go.transform.SetParent(GameObject.Find("Canvas").transform, false);
            HoldButton button = go.AddComponent<HoldButton>();
            var events = new List<string>();
            button.onPointerDown.AddListener(() => events.Add("down"));
            button.onPointerUp.AddListener(() => events.Add("up"));
            button.onClick.AddListener(() => events.Add("click"));

            Assert.Equal("", host.Execute("click btn_hold_test"));
            button.interactable = false;
            host.Execute("click btn_hold_test");
            Object.Destroy(go);
            host.Frame();

            Assert.Equal(new[] { "down", "up", "click" }, events);
        }
    }
}
