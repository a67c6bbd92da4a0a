// Stand-in for UnityEngine.UI's controls and layout components (engine not on this machine): they keep their state and
// raise their events as Unity does; layout is not computed.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        ToggleGroup toggleGroup;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                toggleGroup?.toggles.Add(this);
            }
        }

        // As in Unity: a change raises onValueChanged; turning one on in a group first turns the others off, and the
        // group's last one on stays on.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                if (toggleGroup != null && isActiveAndEnabled && (on || !toggleGroup.toggles.Exists(t => t.on)))
                {
                    on = true;
                    foreach (Toggle t in toggleGroup.toggles.ToArray())
                        if (t != this)
                            t.isOn = false;
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class InputField : Selectable
    {
        string value = "";

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (this.value == v)
                    return;
                this.value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    public class LayoutElement : MonoBehaviour
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
    }
}
