using UnityEngine;

/// <summary>
/// While enabled, flashes the sprite fully on and off.
/// </summary>
public class FlashingEffectScript : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    [SerializeField] private float _interval = 0.25f;
    private float _timeStamp;

    private void OnEnable() {
        _timeStamp = Time.timeSinceLevelLoad;
    }

    private void Update() {
        if (spriteRenderer == null) return;
        Color c = spriteRenderer.color;
        c.a = ((int)((Time.timeSinceLevelLoad - _timeStamp) / _interval)) % 2 == 0 ? 0 : 1;
        spriteRenderer.color = c;
    }
}
