using UnityEngine;

/// <summary>
/// All its behaviour comes from GameEventListener; Start and Update here do nothing.
/// </summary>
public class PhaseReadoutText : GameEventListener
{


	// Use this for initialization
	void Start ()
    {}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
