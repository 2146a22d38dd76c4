using UnityEngine;

/// <summary>
/// Adding this component has no runtime effect, since both methods are empty.
/// </summary>
public class AnimStack : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
