/*
 * Extends the UI Button with separate press and release events, so callers can react to the start
 * and end of a hold as well as to a click. Each handler runs the base Button handling first, so
 * normal state changes and clicks still happen. The extra event fires only for the left pointer
 * button while the button is active and interactable.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/HoldButton", 30)]
    public class HoldButton : Button, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
    {
        [System.Serializable]
        public class PointerDownEvent : UnityEngine.Events.UnityEvent
        {
        }
        [System.Serializable]
        public class PointerUpEvent : UnityEngine.Events.UnityEvent
        {
        }
        
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name load into this field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("onPointerDown")]
        [SerializeField]
        private PointerDownEvent m_OnPointerDown = new PointerDownEvent();

        [UnityEngine.Serialization.FormerlySerializedAs("onPointerUp")]
        [SerializeField]
        private PointerUpEvent m_OnPointerUp = new PointerUpEvent();

        protected HoldButton()
        {}

        public PointerDownEvent onPointerDown 
        {
            get { return m_OnPointerDown; }
            set { m_OnPointerDown = value; }
        }

        public PointerUpEvent onPointerUp 
        {
            get { return m_OnPointerUp; }
            set { m_OnPointerUp = value; }
        }

        public virtual void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            // Presses with other buttons still get the base handling, but do not raise this event.
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
                return;

            if (!IsActive() || !IsInteractable())
                return;

            m_OnPointerDown.Invoke();
        }

        public virtual void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
                return;

            // A release after the button became inactive or non-interactable raises no event.
            if (!IsActive() || !IsInteractable())
                return;

            m_OnPointerUp.Invoke();
        }
    }
}
