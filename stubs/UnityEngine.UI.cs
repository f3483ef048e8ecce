// Stand-in for Unity's UI and event classes (namespaces UnityEngine.UI and UnityEngine.Events),
// which cannot be had here: texts, images and buttons hold their values, and Button.Click is the
// host's way to click a button, as a player's click would.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>
        /// Calls the listeners there were when it started, so that a listener may change them.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color graphicColor = Color.white;

        public Color color { get => graphicColor; set => graphicColor = value; }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string content = "";

        public string text { get => content; set => content = value; }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite imageSprite;

        public Sprite sprite { get => imageSprite; set => imageSprite = value; }
    }

    public class Button : MonoBehaviour
    {
        [SerializeField]
        private bool isInteractable = true;
        // Not serialized: a copied button gets its own event.
        private readonly UnityEvent clickEvent = new UnityEvent();

        public bool interactable { get => isInteractable; set => isInteractable = value; }
        public UnityEvent onClick => clickEvent;

        /// <summary>
        /// A click on a button that is hidden or not interactable does nothing.
        /// </summary>
        public void Click()
        {
            if (interactable && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }
}
