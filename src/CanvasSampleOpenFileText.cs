using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SFB;

/// <summary>
/// Run-time Open/Save File Dialog example for the UI Button.
/// Loads the selected file as text and output to the Text UI element.
/// Attach this script as a component to the UI Button.
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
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
    void OnClick()
    {
        // Only a single .txt file can be chosen; only the first returned path is read, and only
        // when at least one came back.
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);
        if (paths.Length > 0)
        {
            // Turning the path into a file URI lets UnityWebRequest read a local file the same way
            // it reads a web address.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    /// <summary>
    /// Loads the file specified by url from disk, and outputs the contents as a string into the UI Text element.
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private IEnumerator OutputRoutine(string url)
    {
        var loader = UnityEngine.Networking.UnityWebRequest.Get(url);
        // The text is read only after the request completes, because the download handler fills in
        // asynchronously.
        yield return loader.SendWebRequest();
        output.text = loader.downloadHandler.text;
        loader.Dispose();
    }
}
