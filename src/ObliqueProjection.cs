/*
 * Skews a camera's projection by writing zScale and angle into the third column of its projection
 * matrix. OnEnable and Start reset to the standard matrix before applying, and OnDisable resets
 * it, so the skews never stack. It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera))]
public class ObliqueProjection : MonoBehaviour {
    public float angle;
    public float zScale = 0.5f;
    public float zOffset;
    public Camera camera;
    
    void Awake() {
        // Falls back to the required Camera before OnEnable first uses the field.
        if (camera == null) camera = gameObject.GetComponent<Camera>();
    }

    public void Apply() {
        if (camera == null) camera = gameObject.GetComponent<Camera>();
        SetObliqueness(zScale, angle);
    }

    void SetObliqueness(float horizObl, float vertObl) {
        Matrix4x4 mat = this.camera.projectionMatrix;
        // Entries [0,2] and [1,2] multiply view-space z into clip x and y, so depth shifts the
        // image sideways and up or down.
        mat[0, 2] = horizObl;
        mat[1, 2] = vertObl;
        this.camera.projectionMatrix = mat;
    }
    
    void OnEnable() {
        camera.ResetProjectionMatrix();
        Apply();
    }

    void Start() {
        camera.ResetProjectionMatrix();
        Apply();
    }

    void OnDisable() {
        camera.ResetProjectionMatrix();
    }
}
