using UnityEngine;

/// <summary>
/// While enabled, waves the sprite's alpha like ShimmerImageScript does for images.
/// </summary>
public class ShimmerScript : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    [SerializeField] private float _rate = 1;
    private float _timeStamp;

    private void OnEnable() {
        _timeStamp = Time.timeSinceLevelLoad;
    }

    private void Update() {
        if (spriteRenderer == null) return;
        Color c = spriteRenderer.color;
        c.a = .2f + .8f * Mathf.Abs(((_rate * (Time.timeSinceLevelLoad - _timeStamp)) % 1) - 0.5f) * 2;
        spriteRenderer.color = c;
    }
}
