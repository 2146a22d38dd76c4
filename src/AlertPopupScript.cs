/*
 * Shows a title and message at a given position, then destroys its own game object once the given
 * number of seconds has passed since Setup ran.
 */
using TMPro;
using UnityEngine;

public class AlertPopupScript : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text message;
    [SerializeField]
    private GameObject _gameObject;

    private float _timestampStart;
    private float _duration = 2f;

    // Update is called once per frame
    void Update()
    {
        // Uses unscaled real time, so Time.timeScale does not affect the countdown; with a
        // duration of 2 the popup is destroyed on the first frame after 2 seconds.
        if (Time.realtimeSinceStartup - _timestampStart > _duration)
        {
            Debug.Log("destroying this alert: " + message.text);
            Destroy(this.gameObject);
        }
    }

    public void Setup(int x, int y, string title, string message, float time)
    {

        Debug.Log("Creating alert " + message);
        this.title.text = title;
        this.message.text = message;
        _timestampStart = Time.realtimeSinceStartup;
        _duration = time;
        _gameObject.transform.position = new Vector3(x, y, 1);
    }
}
