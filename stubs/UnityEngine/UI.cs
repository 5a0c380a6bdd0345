// Stand-in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and the pointer
// handlers of UnityEngine.EventSystems. Nothing is drawn; a host sends pointer events itself.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool pressed;
        /// <summary>True while the pointer is held down on it.</summary>
        protected bool IsPressed() => pressed && gameObject.activeInHierarchy;
        /// <summary>
        /// Any pointer press sets it here, while Unity's Selectable reacts only to the left button.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => pressed = true;
        public virtual void OnPointerUp(PointerEventData eventData) => pressed = false;
        /// <summary>False under a CanvasGroup that is not interactable.</summary>
        public bool IsInteractable()
        {
            // Only CanvasGroups are checked here. Unity's Selectable also has its own interactable
            // flag, and in Unity a group with ignoreParentGroups set ends the search upward, which
            // this loop does not do.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Text : MonoBehaviour
    {
        public string text;
        public FontStyle fontStyle;
        public int fontSize = 14;
    }

    public class Image : MonoBehaviour { public Sprite sprite; }
    public class Slider : Selectable { public float value; }
}

// Namespaces that the scripts name and use nothing from.
namespace UnityEngine.SocialPlatforms { class Unused { } }
namespace UnityEngine.TextCore { class Unused { } }
namespace UnityEngine.Rendering { class Unused { } }
