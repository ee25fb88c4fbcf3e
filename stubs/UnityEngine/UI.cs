// Stand-in for the Unity UI and event packages: UnityEvent with inspector (persistent) listeners,
// Text, Image, Button, ScrollRect and the pointer event interfaces. Nothing is drawn: the host's
// `show` command reads the texts.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> m_Calls = new List<UnityAction>();

        internal void AddPersistent(Object target, string method) => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method });
        public void AddListener(UnityAction call) => Calls().Add(call);
        List<UnityAction> Calls() => m_Calls ?? (m_Calls = new List<UnityAction>());

        /// <summary>The inspector's listeners first, then those added by code.</summary>
        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                try
                {
                    // Only a parameterless method of that name is looked up here; Unity's
                    // persistent listeners may also take one argument, and such a listener is
                    // skipped in this stub without any message.
                    if (call.m_Target) call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(call.m_Target, null);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            foreach (var call in Calls().ToArray()) call();
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>The editor's wiring of a listener in the inspector: it is cloned with its object.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) =>
            unityEvent.AddPersistent((UnityEngine.Object)call.Target, call.Method.Name);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    /// <summary>
    /// Empty here: unlike Unity's EventSystem, it raycasts and dispatches no pointer events.
    /// </summary>
    public class EventSystem : MonoBehaviour { }
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
