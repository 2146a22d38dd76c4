using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class BaseUnitImageScrollViewScript : Themed_Prefab
{
    public BaseUnitSO baseUnitSO;

    public delegate void OnClickDelegate(BaseUnitSO baseUnitSO);

    public OnClickDelegate onClickDelegate;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnClickUnitSelected() {
        // Without an assigned delegate, a click only logs an error.
        if (onClickDelegate != null) {
            onClickDelegate(baseUnitSO);
        } else {
            Debug.LogError("onClickDelegate is null!");
        }
        
    }
}
