/*
 * Shows the player's units in a scroll view, one button per run of same-named units with an "x"
 * count label. SetContent sorts the units by descending tier then name so copies sit together,
 * then spawns a button only at the last copy of each run. Clicks forward the unit to whatever
 * onClickDelegate the owner set, and GetContent feeds in the SaveManager's inventory copy.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EasyButtons;
public class PlayerUnitInventory : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] GameObject parentCanvas;

    public delegate void OnClickDelegate(BaseUnitSO baseUnitSO);

    public OnClickDelegate onClickDelegate;

    
    List<GameObject> content = new List<GameObject>();

    /// <summary>
    /// With no delegate set, a click only logs a warning.
    /// </summary>
    void OnClickImplementation(BaseUnitSO baseUnitSO) {
        if (onClickDelegate != null) {
            onClickDelegate(baseUnitSO);
        } else {
            Debug.LogWarning("onClickDelegate is null!");
        }
    }


    public void ClearContents() {
        foreach (GameObject g in content) {
            Destroy(g);
        }
        content = new List<GameObject>();
    }

    public int Sort(BaseUnitSO c1, BaseUnitSO c2) {
        // Descending tier: a tier 3 unit comes before tier 1; equal tiers sort by name, which
        // keeps same-named units adjacent for the counting in SetContent.
        if (c1.tier != c2.tier)
            return c2.tier - c1.tier;
        return c1.name.CompareTo(c2.name);
    }

    public void SetContent(List<BaseUnitSO> units) {
        ClearContents();

        // Sorts the caller's list in place.
        units.Sort(Sort);

        int curCount = 0;
        for (int i=0; i<units.Count; i++) {
            BaseUnitSO unit = units[i];

            bool doAdd = true;
            // this is not the last in the list...
            if (i<units.Count-1 && units[i+1] != null) {

                // and the next one is the same unit
                if (units[i+1].name == unit.name) {
                    curCount++;
                    doAdd = false;
                }
            }
            if (doAdd) {
               var obj = AddPrefabToScroll(unit);
               var txts = obj.GetComponentsInChildren<TMP_Text>();
               // we are the last, or different than the next
               if (txts.Length > 1) {
                    TMP_Text x2txt = txts[1];
                    if (curCount == 0) {
                        x2txt.gameObject.SetActive(false);
                    } else {
                        x2txt.text = "x" + (curCount + 1);
                    }
                }
                curCount = 0;
            }
        }
    }
    private GameObject AddPrefabToScroll(BaseUnitSO u) {
        var obj = Instantiate(prefab, parentCanvas.transform);
        content.Add(obj);

        // the unit image is the last image in the prefab
        Image[] imgs = obj.GetComponentsInChildren<Image>();
        imgs[imgs.Length-1].sprite = u.sprite;
        
        obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().baseUnitSO = u;
        obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().onClickDelegate = OnClickImplementation;
        obj.GetComponentInChildren<TMP_Text>().text = u.getName();

        // theme:
        obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().ApplyTheme(StaticInstance<TopLevelGameManager>.Instance.getTheme());
        return obj;
    }

    [Button]
    public void GetContent() {

        List<BaseUnitSO> items = StaticInstance<SaveManager>.Instance.GetCopyOfPlayerInventory();

        SetContent(items);
    }

}
