/*
 * Passes its assigned index to the owner-set onClickDelegate when clicked, logging an error if
 * none was assigned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class ItemSelectorScrollViewScript : MonoBehaviour
{
    public delegate void OnClickDelegate(int index);

    public OnClickDelegate onClickDelegate;

    public int index;

    public void OnClickUnitSelected() {
        if (onClickDelegate != null) {
            onClickDelegate(index);
        } else {
            Debug.LogError("onClickDelegate is null!");
        }
        
    }
}
