using UnityEngine;

/// <summary>
/// Sizes its orthographic camera so one sprite pixel spans a whole number of screen pixels.
/// </summary>
[RequireComponent(typeof(Camera))]
public class DSPixelPerfectCamera : MonoBehaviour {
    [SerializeField] private int _pixelsPerUnit = 16;

    public void SetPixelMultiple(int multiple) {
        if (multiple < 1) multiple = 1;
        GetComponent<Camera>().orthographicSize = Screen.height / (2f * _pixelsPerUnit * multiple);
    }
}
