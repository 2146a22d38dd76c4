/*
 * Fills a scroll view with every unit from the ResourceManager, ordered by tier and then name,
 * when the object starts. Each button shows the unit's sprite, holds the unit in its
 * BaseUnitImageScrollViewScript, takes the current theme, and on click hands the unit to the
 * InGameEditor. No record of spawned buttons is kept, so another GetContent call adds a second
 * full set.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using EasyButtons;

public class LoadResourceIntoContent : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] GameObject parentCanvas;

    // Start is called before the first frame update
    void Start() {
        GetContent();
    }

    // Update is called once per frame
    void Update() {
        
    }

    void OnClickImplementation(BaseUnitSO baseUnitSO) {

        StaticInstance<InGameEditor>.Instance.OnClickUnitFromPool(baseUnitSO);
    }



    public int Sort(BaseUnitSO c1, BaseUnitSO c2) {
        // Ascending tier with name as tie-break: a tier 1 unit sorts before tier 2, and two tier 2
        // units sort alphabetically.
        if (c1.tier != c2.tier)
            return c1.tier - c2.tier;
        return c1.name.CompareTo(c2.name);
    }

    [Button]
    void GetContent() {
        List<BaseUnitSO> items = StaticInstance<ResourceManager>.Instance.getAllUnits();

        items.Sort(Sort);

        foreach (BaseUnitSO item in items) {
            var obj = Instantiate(prefab, parentCanvas.transform);
            obj.GetComponentInChildren<Image>().sprite = item.sprite;
            obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().baseUnitSO = item;
            obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().onClickDelegate = OnClickImplementation;

            // theme:
            obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().ApplyTheme(StaticInstance<TopLevelGameManager>.Instance.getTheme());
        }
    }
}
