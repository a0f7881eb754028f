// Stand-in for the 2D Toolkit (tk2d) UI: text meshes, clickable items, toggles and scrollbars.
// Nothing is drawn; the host clicks an item through SimulateClick.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = new Color(1f, 1f, 1f);
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    public event Action OnClick;

    public virtual void SimulateClick()
    {
        OnClick?.Invoke();
        Send(SendMessageOnClickMethodName);
    }

    protected void Send(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
        {
            sendMessageTarget.SendMessage(methodName);
        }
    }
}

public class tk2dUIToggleButton : tk2dUIItem
{
    public string SendMessageOnToggleMethodName = "";
    bool isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get => isOn;
        set
        {
            if (isOn == value)
            {
                return;
            }
            isOn = value;
            OnToggle?.Invoke(this);
            Send(SendMessageOnToggleMethodName);
        }
    }

    public override void SimulateClick()
    {
        IsOn = !IsOn;
        base.SimulateClick();
    }
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }

public class tk2dUIScrollbar : MonoBehaviour
{
    float value;

    public event Action<tk2dUIScrollbar> OnScroll;

    public float Value
    {
        get => value;
        set
        {
            float clamped = Mathf.Clamp(value, 0f, 1f);
            if (clamped != this.value)
            {
                this.value = clamped;
                OnScroll?.Invoke(this);
            }
        }
    }
}
