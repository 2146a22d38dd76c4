using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SFB;

/// <summary>
/// Run-time Open/Save File Dialog example for the UI Button.
/// Saves a string to a disk file.
/// Attach this script as a component to the UI Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Provide the Text UI component.
    /// </summary>
    public Text output;

    /// <summary>
    /// Called by Unity. Used here for cross-platform compatibility.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Called by Unity.
    /// </summary>
    void Start()
    {
        // In Unity, all scripts share the same thread, so to get the calling convention to work as expected, we have to run the file dialog when you release the mouse button.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Called by Unity.
    /// </summary>
    public void OnClick()
    {
        // Offers "sample" as the default file name with a txt extension.
        string path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
        // A cancelled dialog gives a null or empty path, and then nothing is written.
        if (string.IsNullOrEmpty(path))
            return;

        // Writes _data to the chosen path, replacing any file already there.
        System.IO.File.WriteAllText(path, _data);
    }

    private string _data = "Example text created by StandaloneFileBrowser";
}
