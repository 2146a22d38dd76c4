/*
 * Fills a container with one clickable entry per unit definition, taken either from a list passed
 * in or from a copy of the player's saved inventory. Each entry's click is passed on to whatever
 * handler is assigned to onClickDelegate.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;

public class TierInventoryScript : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private GameObject parentCanvas;
    private List<GameObject> content = new List<GameObject>();

    public delegate void OnClickDelegate(BaseUnitSO baseUnitSO);
    /// <summary>
    /// The owner assigns this before clicks arrive; if it is null, a click only logs a warning.
    /// </summary>
    public OnClickDelegate onClickDelegate;

    [SerializeField]
    private List<GameObject> tabs;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnClickImplementation(BaseUnitSO baseUnitSO)
    {
        if (onClickDelegate != null)
        {
            onClickDelegate(baseUnitSO);
        }
        else
        {
            Debug.LogWarning("onClickDelegate is null!");
        }
    }

    public void ClearContents()
    {
        foreach(GameObject g in content)
        {
            Destroy(g);    
        }
        content = new List<GameObject>();
    }

    public void SetContent(List<BaseUnitSO> units)
    {
        ClearContents();
        foreach (BaseUnitSO u in units)
        {
            AddPrefabToScroll(u);
        }
    }

    private void AddPrefabToScroll(BaseUnitSO u)
    {
        GameObject g = Instantiate(prefab, parentCanvas.transform);
        content.Add(g);
        g.GetComponentInChildren<UnityEngine.UI.Image>().sprite = u.sprite;
        var image = g.GetComponentInChildren<BaseUnitImageScrollViewScript>();
        image.baseUnitSO = u;
        // Each entry calls back into this instance rather than straight into the outside delegate,
        // so the handler can be assigned or replaced after the entries are built.
        image.onClickDelegate = new BaseUnitImageScrollViewScript.OnClickDelegate(OnClickImplementation);
    }

    /// <summary>
    /// Inspector button that rebuilds the list from the saved player inventory; it behaves like
    /// SetContent given that list.
    /// </summary>
    [Button]
    public void GetContent()
    {
        ClearContents();
        var baseunits = StaticInstance<SaveManager>.Instance.GetCopyOfPlayerInventory();
        foreach (BaseUnitSO u in baseunits)
        {
            AddPrefabToScroll(u);
        }
    }

}
