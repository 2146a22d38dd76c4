/*
 * Lists the InGameEditor's decorative tile sprites as buttons in a scroll view. GetContent clears
 * the old buttons, then spawns one per sprite, tagging its ItemSelectorScrollViewScript with the
 * loop index and routing its click to OnClickImplementation.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EasyButtons;

public class DecorativeTilesScrollView : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] GameObject parentCanvas;

    List<GameObject> content = new List<GameObject>();

    List<Sprite> items;

    void Start() {
        GetContent();
    }

    void OnClickImplementation(int index) {
        Debug.Log("clicked item " + index);
        // Only the position is passed on, so the editor resolves it against its own
        // DecorativeTiles, which must still be in the order the buttons were built from.
        StaticInstance<InGameEditor>.Instance.OnClickDecorativeTileFromPool(index);
    }


    public void ClearContents() {
        foreach (GameObject g in content) {
            Destroy(g);
        }
        content = new List<GameObject>();
    }

    [Button]
    public void GetContent() {
        ClearContents();
        items = StaticInstance<InGameEditor>.Instance.DecorativeTiles;

        for (int i=0; i<items.Count; i++) {
            var obj = Instantiate(prefab, parentCanvas.transform);
            content.Add(obj);
            obj.GetComponentInChildren<Image>().sprite = items[i];
            obj.GetComponentInChildren<ItemSelectorScrollViewScript>().index = i;
            obj.GetComponentInChildren<ItemSelectorScrollViewScript>().onClickDelegate = OnClickImplementation;
        }
    }

}
