// Stand-in of the engine's selectable UI (UnityEngine.UI: Selectable, Button, InputField): not the
// engine. A Selectable keeps interactable and its selection state, and calls DoStateTransition when
// the state is evaluated (on enable, on interactable changes, on pointer events sent to it). A
// Button's onClick is a UnityEvent: invoking it presses the button; OnPointerClick invokes it when
// the button is active and interactable. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] SpriteState m_SpriteState;
        SelectionState currentState;
        bool isPointerInside;
        bool isPointerDown;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                if (value) currentState = PointerState();
                Transition(false);
            }
        }

        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }

        protected override void OnEnable()
        {
            base.OnEnable();
            currentState = SelectionState.Normal;
            Transition(true);
        }

        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            base.OnDisable();
        }

        // Called with each state the selectable is in when it is evaluated; draws nothing here.
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; Evaluate(); }

        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; Evaluate(); }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; Evaluate(); }

        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; Evaluate(); }

        SelectionState PointerState()
        {
            if (isPointerInside && isPointerDown) return SelectionState.Pressed;
            if (isPointerInside) return SelectionState.Highlighted;
            return SelectionState.Normal;
        }

        void Evaluate()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            currentState = PointerState();
            Transition(false);
        }

        void Transition(bool instant)
        {
            SelectionState state = currentState;
            if (isActiveAndEnabled && !IsInteractable()) state = SelectionState.Disabled;
            DoStateTransition(state, instant);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] Sprite m_PressedSprite;

        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
