// Stand-in for the Unity engine's UI module and TextMesh Pro (not their code): the widgets that the
// game's scripts fill, with only the members that they call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (Action call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace TMPro
{
    using UnityEngine;

    public enum TextAlignmentOptions { Center }

    public class TextMeshPro : Behaviour
    {
        public string text = "";
        public TextAlignmentOptions alignment;
        public float fontSize;
        public Color color;
    }
}
