// Stand-in for the UniFileBrowser file dialog plugin: a window with a path field, OK and Cancel.
using System;
using System.IO;
using UnityEngine;

public class UniFileBrowser : MonoBehaviour
{
    public static UniFileBrowser use;

    // The folder the dialog is in; after OK, the folder of the chosen file.
    public string filePath = "";
    public string defaultFileName = "";
    public Rect fileWindowRect = new Rect(0f, 0f, 500f, 500f);
    public GUISkin guiSkin;
    public Color highlightTextColor;
    public Texture2D highlightTexture;
    // Captions of the OK button when opening, saving, choosing a folder.
    public string[] selectButtonText = { "Open", "Save", "Select" };
    public string translationButtonOK = "OK";
    public string translationButtonCancel = "Cancel";
    public string translationButtonDelete = "Delete";
    public string translationButtonReplace = "Replace";
    public string translationLabelSaveAs = "Save as:";

    string windowTitle = "";
    bool windowOpen;
    bool saving;
    string typedPath = "";
    Action<string> onSelect;
    Action onClose;

    void Awake()
    {
        use = this;
    }

    public void SetDefaultPath()
    {
        // The run's data folder, which exists (Application.dataPath need not).
        filePath = Engine.DataFolder;
    }

    public void SetWindowTitle(string title)
    {
        windowTitle = title;
    }

    public void SetFileWindowSize(Vector2 size)
    {
        fileWindowRect.width = size.x;
        fileWindowRect.height = size.y;
    }

    public void SetFileWindowPosition(Vector2 position)
    {
        fileWindowRect.x = position.x;
        fileWindowRect.y = position.y;
    }

    public void OpenFileWindow(Action<string> callback)
    {
        ShowWindow(callback, false);
    }

    public void SaveFileWindow(Action<string> callback)
    {
        ShowWindow(callback, true);
    }

    // Called when the window is cancelled.
    public void SendWindowCloseMessage(Action callback)
    {
        onClose = callback;
    }

    void ShowWindow(Action<string> callback, bool save)
    {
        onSelect = callback;
        saving = save;
        typedPath = Path.Combine(filePath, defaultFileName);
        windowOpen = true;
    }

    void OnGUI()
    {
        if (windowOpen) fileWindowRect = GUI.Window(1000, fileWindowRect, FileWindow, windowTitle);
    }

    void FileWindow(int id)
    {
        if (saving) GUILayout.Label(translationLabelSaveAs);
        GUI.SetNextControlName("UniFileBrowserPath");
        typedPath = GUILayout.TextField(typedPath);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(selectButtonText[saving ? 1 : 0]) && typedPath.Trim().Length > 0)
        {
            // A file name alone is taken in the current folder.
            string chosen = Path.Combine(filePath, typedPath.Trim());
            filePath = Path.GetDirectoryName(chosen);
            Action<string> callback = onSelect;
            Close();
            if (callback != null) callback(chosen);
        }
        if (GUILayout.Button(translationButtonCancel))
        {
            Action callback = onClose;
            Close();
            if (callback != null) callback();
        }
        GUILayout.EndHorizontal();
    }

    void Close()
    {
        windowOpen = false;
        onSelect = null;
        onClose = null;
    }
}
