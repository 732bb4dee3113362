/*
 * Dispatches named events to registered callbacks through one lazily created instance. Each event
 * name has its own list in m_eventHandlerMap, which holds a delegate at most once, in the order it
 * was added. TriggerEvent calls those delegates in order with the caller's param. An event name
 * with no entry is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Britero
{
    public class EventSystem
    {
        public delegate void EventHandler(object param);
        static private EventSystem s_instance;

        // 单例模式，在类构造方法中进行初始化操作
        private EventSystem()
        {
            m_eventHandlerMap = new Dictionary<string, List<EventHandler>>();
        }
        static public EventSystem Instance
        {
            get
            {
                // The instance is created on first access; the private constructor keeps any other
                // instance from being made.
                if (s_instance == null)
                {
                    s_instance = new EventSystem();
                }
                return s_instance;
            }
        }

        // 添加事件监听
        public void AddEventListener(string eventName, EventHandler eventHandler)
        {
            List<EventHandler> eventHandlerList = null;
            if (m_eventHandlerMap.ContainsKey(eventName))
            {
                eventHandlerList = m_eventHandlerMap[eventName];
            }
            else
            {
                eventHandlerList = new List<EventHandler>();
                m_eventHandlerMap.Add(eventName, eventHandlerList);
            }

            // Delegate equality compares target and method, so subscribing the same instance
            // method twice leaves one entry.
            if (!eventHandlerList.Contains(eventHandler))
            {
                eventHandlerList.Add(eventHandler);
            }
        }

        // 移除事件监听
        public void RemoveEventListener(string eventName, EventHandler eventHandler)
        {
            List<EventHandler> eventHandlerList = null;
            if (m_eventHandlerMap.ContainsKey(eventName))
            {
                eventHandlerList = m_eventHandlerMap[eventName];
            }
            else
            {
                return;
            }

            // The name's list stays in the map even when it becomes empty.
            if (eventHandlerList.Contains(eventHandler))
            {
                eventHandlerList.Remove(eventHandler);
            }
        }

        // 移除某事件类型下所有的监听
        public void RemoveAllEventListener(string eventName)
        {
            // This drops the name's whole list; a later AddEventListener starts a fresh one.
            if (m_eventHandlerMap.ContainsKey(eventName))
            {
                m_eventHandlerMap.Remove(eventName);
            }
        }

        // 触发事件
        public void TriggerEvent(string eventName, object param = null)
        {
            List<EventHandler> eventHandlerList = null;
            if (m_eventHandlerMap.ContainsKey(eventName))
            {
                eventHandlerList = m_eventHandlerMap[eventName];
            }
            else
            {
                return;
            }

            // Count is read on every pass, so a handler added during dispatch is also called in
            // the same trigger. Removing a handler during dispatch does not skip the next one.
            for (int iListener = 0; iListener < eventHandlerList.Count; iListener++)
            {
                EventHandler handler = eventHandlerList[iListener];
                handler(param);
                // With handlers [A, B, C], if A removes itself, B moves to index 0. The index
                // steps back to -1 and the loop's increment calls B next. Removing a later handler
                // leaves this slot unchanged and needs no step back.
                if (iListener < eventHandlerList.Count && eventHandlerList[iListener] != handler)
                {
                    iListener--;
                }
            }
        }

        private Dictionary<string, List<EventHandler>> m_eventHandlerMap;	// 事件名 - 事件处理方法列表 映射
    }
}
