/*
 * ShowPopup builds the popup from its asset under this object, fills the message, shows the
 * backdrop if asked and wires both buttons; a null label hides its button, which is how the
 * one-button form drops the second button.
 */
using System;
using UnityEngine;

/// <summary>
/// One popup at a time, made from an asset; a button click closes it, then runs that button's
/// action.
/// </summary>
public class PopupManager : Singleton<PopupManager>
{
    public Popup mCurrentPopup;

    public void ShowPopupOneButton(string text, Action action = null, bool showBackground = false, string prefabName = "Popup")
    {
        ShowPopup(prefabName, text, "OK", action, null, null, showBackground);
    }

    public void ShowPopupTwoButtons(string text, string text1, Action action1, string text2, Action action2 = null, bool showBackground = false)
    {
        ShowPopup("Popup", text, text1, action1, text2, action2, showBackground);
    }

    private void ShowPopup(string prefabName, string text, string text1, Action action1, string text2, Action action2, bool showBackground)
    {
        if (mCurrentPopup != null)
        {
            // Showing another popup destroys the old one without running any of its actions.
            Destroy(mCurrentPopup.gameObject);
        }
        mCurrentPopup = Helpers.CreateInstance<Popup>(prefabName, transform);
        mCurrentPopup.text.text = text;
        mCurrentPopup.background.SetActive(showBackground);
        SetupButton(mCurrentPopup.button1, mCurrentPopup.label1, text1, action1);
        SetupButton(mCurrentPopup.button2, mCurrentPopup.label2, text2, action2);
    }

    private void SetupButton(tk2dUIItem button, tk2dTextMesh label, string text, Action action)
    {
        // Captured so a click destroys the popup it belongs to, even after mCurrentPopup has
        // changed.
        var popup = mCurrentPopup;
        button.gameObject.SetActive(text != null);
        label.text = text;
        button.OnClick += () =>
        {
            Destroy(popup.gameObject);
            // Cleared before the action runs, so an action that opens a new popup leaves that one
            // as current.
            mCurrentPopup = null;
            if (action != null)
            {
                action();
            }
        };
    }
}
