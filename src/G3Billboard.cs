/*
 * Each frame copies the rotation of the assigned camera, or else the game manager's 3D camera,
 * onto this object.
 */
using UnityEngine;

public class G3Billboard : MonoBehaviour
{
    [SerializeField] private Camera cam;
    void Update()
    {
        var theCam = cam;
        if (!theCam) {
            theCam = StaticInstance<TopLevelGameManager>.Instance.camera3D;
        }

        if (theCam != null) {
            transform.rotation = theCam.transform.rotation;
        }
    }
}
