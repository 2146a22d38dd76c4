using UnityEngine;
using UnityEngine.UI;

public class ShimmerImageScript : MonoBehaviour 
{
	/// <summary>
	/// The time interval used for shimmer color change
	/// </summary>
	private float _rate = 1;

	/// <summary>
	/// The time value at which the image was activated (to normalize other calcs)
	/// </summary>
	private float _timeStamp;

	/// <summary>
	/// The time offset applied to the start of the shimmer cycle.
	/// </summary>
	private float _hold = 0.6f;

	/// <summary>
	/// The image component being modified
	/// </summary>
	private Image _image;
	
	private void OnEnable()
	{
		_timeStamp = Time.timeSinceLevelLoad;
		// The Image may be on this object or on a parent; Update does nothing if none is found.
		_image = GetComponentInParent<Image>();
	}

	/// <summary>
	/// makes looping triangle wave on t
	/// </summary>
	/// <param name="t">An incrementing time value</param>
	/// <returns></returns>
	private float slurp(float t)
		{
			// t=0 gives 0.5, t=0.25 gives 0.25 and t=0.5 gives 0. For negative t, % keeps the
			// sign, so values go up to 1.5.
			return (Mathf.Abs((t%1)-0.5f));
		}
		
	private float cosignSlurp(float t)
		{
			return Mathf.Abs(Mathf.Cos(Mathf.PI * t));
		}

	// Update is called once per frame
	private void Update () 
	{
		if (_image == null)
		return;
		
	Color tmp = _image.color;

	// After the hold this is 0.2 to 0.6. During the first 0.6 s the argument is negative: at 0.35
	// s it is -0.25, which gives alpha 0.8.
	float t = .2f + .8f * slurp(_rate * (Time.timeSinceLevelLoad - _timeStamp - _hold ));
	tmp.a = t;
	_image.color = tmp;
	}
}
