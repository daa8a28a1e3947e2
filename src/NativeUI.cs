using UnityEngine;

/// <summary>
/// Native dialogs. There is no native layer here, so the dialog is printed.
/// </summary>
public static class NativeUI
{
    public static void ShowAlertDialogWithSingleButton(string title, string message, string button)
    {
        Debug.Log("[Alert] " + title + ": " + message + " [" + button + "]");
    }
}
