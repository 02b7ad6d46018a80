// Stand-in for Unity's UI packages (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems):
// events with listeners, buttons, selectables, text and images that hold their values, and the
// event system's selection. Written for this project from the members its scripts and the host
// call.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }


        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, unlike Unity, whose event data keeps
        /// it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        [NonSerialized] GameObject selected;

        /// <summary>The last enabled event system.</summary>
        public static EventSystem current { get; set; }

        /// <summary>Host: whether the pointer is over a UI element.</summary>
        public static bool PointerOverUI;

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        /// <summary>
        /// Reads the host's flag, unlike Unity, which asks the current input module.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return PointerOverUI;
        }

        /// <summary>Deselects the old object and selects the new one, telling their select handlers.</summary>
        public void SetSelectedGameObject(GameObject selection)
        {
            if (selected == selection)
                return;
            if (selected)
                foreach (IDeselectHandler h in selected.GetComponents<IDeselectHandler>())
                    h.OnDeselect(new BaseEventData(this));
            selected = selection;
            if (selected)
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
                    h.OnSelect(new BaseEventData(this));
        }

        void OnEnable()
        {
            current = this;
        }

        void Start()
        {
            if (firstSelectedGameObject)
                SetSelectedGameObject(firstSelectedGameObject);
        }
    }

    public class StandaloneInputModule : UIBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public void Select()
        {
            if (EventSystem.current)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        /// <summary>
        /// Nothing in this stub invokes onClick, unlike Unity's Button, which does so on a click or
        /// submit while interactable.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// A plain field that moves no content, unlike Unity's property.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}
