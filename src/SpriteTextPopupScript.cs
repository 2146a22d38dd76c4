/*
 * Shows a floating number at a position and scales it by the number's value. It tweens the number
 * upward while fading it out, then destroys itself after the given time, measured in real time.
 */
using TMPro;
using UnityEngine;

public class SpriteTextPopupScript : MonoBehaviour
{
    public TMP_Text message;
    private float _timestampStart;
    private float _duration = 2f;
    public GameObject _gameObject;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Time.realtimeSinceStartup - _timestampStart > _duration)
        {
            Debug.Log("destroying this alert: " + message.text);
            Destroy(this.gameObject);
        }
    }

    public void Setup(int x, int y, string message, float time)
    {
        Debug.Log("Creating alert " + message);
        this.message.text = message;
        _timestampStart = Time.realtimeSinceStartup;
        _duration = time;
        var global_pos = new Vector3(x, y, 1);
        _gameObject.transform.position = global_pos;

        // The UI scale is truncated to an int, so a scale of 1.5 makes the popup rise the same 50
        // units as a scale of 1.
        int uiscale = (int)StaticInstance<TopLevelGameManager>.Instance.GetGlobalUIScale();
        // The message must be numeric text; float.Parse throws on anything else, and the tweens
        // below are then never started.
        float size = float.Parse(message);
        // The value is capped at 10, so the scale runs up to 1.5: "4" gives 1 + 0.5*4/10 = 1.2,
        // and "25" gives 1.5.
        float scaleFactor = 1 + 0.5f * System.Math.Min(size, 10)/10;
        _gameObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
        LeanTween.move(_gameObject, global_pos + new Vector3(0, 50 * uiscale, 0), 1).setEase(LeanTweenType.easeOutCubic);
        LeanTween.value(_gameObject, (flt) => { this.message.alpha = flt; }, 1, 0, 1).setEase(LeanTweenType.easeOutCubic); ;
    }
}
