// Stand-in for Unity's UI: UnityEvent, Image, Slider, Button, the EventSystem and TextMeshPro's
// text. Nothing is drawn; the host reads their values.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Slider : MonoBehaviour
    {
        public float maxValue = 1f;
        public float value;
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        /// <summary>
        /// Unlike Unity, whose check also honours a CanvasGroup's ignoreParentGroups and the
        /// button's own interactable flag, this stub looks at the groups on the button and every
        /// ancestor and fails on any that is not interactable or, for raycasts, does not block
        /// raycasts.
        /// </summary>
        internal bool Clickable(bool raycast)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || raycast && !group.blocksRaycasts))
                    return false;
            }
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>While sendNavigationEvents is on, Return clicks the selected button.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() => current = this;

        void Update()
        {
            UI.Button button = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<UI.Button>() : null;
            if (sendNavigationEvents && Input.GetKeyDown(KeyCode.Return) && button != null && button.gameObject.activeInHierarchy && button.Clickable(false))
                button.onClick.Invoke();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
