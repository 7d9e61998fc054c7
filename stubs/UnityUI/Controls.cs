// Stands in for Unity's UI controls (UnityEngine.UI Selectable, Button, ScrollRect, CanvasScaler),
// not rebuilt: they hold their values; no input reaches them. A test presses a button with
// button.onClick.Invoke().
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent onClickValue = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return onClickValue; }
            set { onClickValue = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>0 scales the canvas by width, 1 by height.</summary>
        public float matchWidthOrHeight;
    }
}
