/*
 * Fills a scroll view with one button per board item from the ResourceManager, each showing that
 * item's sprite. GetContent destroys the previous buttons, then tags each new button's
 * ItemSelectorScrollViewScript with its loop position and routes its click back to
 * OnClickImplementation, which looks the position up in items.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EasyButtons;

public class BoardItemEditorScrollViewScript : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] GameObject parentCanvas;

    List<GameObject> content = new List<GameObject>();

    List<BoardItemSO> items;

    void Start() {
        GetContent();
    }

    void OnClickImplementation(int index) {
        Debug.Log("clicked item " + index);
        // The index is the loop position from GetContent, so it is only meaningful against the
        // items list those buttons were built from.
        StaticInstance<InGameEditor>.Instance.OnClickBoardItemFromPool(items[index]);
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
        items = StaticInstance<ResourceManager>.Instance.getAllBoardItems();

        for (int i=0; i<items.Count; i++) {
            var obj = Instantiate(prefab, parentCanvas.transform);
            content.Add(obj);
            obj.GetComponentInChildren<Image>().sprite = items[i].sprite;
            obj.GetComponentInChildren<ItemSelectorScrollViewScript>().index = i;
            obj.GetComponentInChildren<ItemSelectorScrollViewScript>().onClickDelegate = OnClickImplementation;
        }
    }

}
