// Stand-in for Unity's UI (RawImage, Button), UnityEvent and TextMeshPro's text and dropdown
// components: they hold what the game writes and run what a click invokes; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Behaviour { public Texture texture; }

    public class Button : Behaviour { public Events.UnityEvent onClick = new Events.UnityEvent(); }
}

namespace TMPro
{
    public class TMP_Text : Behaviour { public string text = ""; }

    public class TextMeshProUGUI : TMP_Text { }

    // value is the chosen option's index, -1 for none.
    public class TMP_Dropdown : Behaviour { public int value; }
}
