// Stands in for Unity's UI (Canvas, CanvasGroup, and UnityEngine.UI's Graphic, Text, Image, Selectable, Button, Navigation, ScrollRect, LayoutElement): widgets hold their values; selection and Button submits go through the EventSystem for real.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Component
    {
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public struct Navigation
    {
        [Flags]
        public enum Mode { Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    // Navigation follows only the neighbours set explicitly (there is no layout to search).
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public bool interactable { get; set; } = true;

        // Also off under a CanvasGroup that is not interactable, as in Unity.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            // Every CanvasGroup up the hierarchy counts here, while Unity stops climbing at a
            // group with ignoreParentGroups set, which this CanvasGroup does not have.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null) continue;
                if (!group.interactable) return false;
            }
            return true;
        }

        public virtual Selectable FindSelectableOnLeft() { return navigation.selectOnLeft; }
        public virtual Selectable FindSelectableOnRight() { return navigation.selectOnRight; }
        public virtual Selectable FindSelectableOnUp() { return navigation.selectOnUp; }
        public virtual Selectable FindSelectableOnDown() { return navigation.selectOnDown; }

        /// <summary>
        /// Empty here, while Unity's Selectable updates its visual state on select and deselect.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>
    /// Only submit events press this button, whereas Unity's Button also presses on pointer clicks.
    /// </summary>
    public class Button : Selectable, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked;

        public ButtonClickedEvent onClick
        {
            get { return clicked ?? (clicked = new ButtonClickedEvent()); }
            set { clicked = value; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual bool ignoreLayout { get; set; }
    }
}
