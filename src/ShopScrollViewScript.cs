/*
 * Runs a shop: GetContent copies the given SerialShopItems into itemsSorted and spawns a button
 * per item showing its sprite, price and name. Clicking a button finds the item for that unit,
 * shows it in the unit info panel, plays a sound and enables the buy button only if the player's
 * credits cover the price. OnClickBuyButton checks credits again, adds the unit, deducts the
 * price, saves, refreshes the net map and shows a popup, then re-evaluates whether the button
 * stays enabled for another purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class ShopScrollViewScript : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] GameObject parentCanvas;

    [SerializeField] GameObject unitInfoObj;


    [SerializeField] GameObject buyButton;


    /// <summary>
    /// Null until a unit is clicked; ClearContents does not reset it.
    /// </summary>
    SerialShopItem _selectedItem;



    List<GameObject> content = new List<GameObject>();

    List<SerialShopItem> itemsSorted = new List<SerialShopItem>();

    // expects units in a consistent order & available to use
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnClickImplementation(BaseUnitSO baseUnitSO) {

        unitInfoObj.GetComponent<UnitInfoScript>().SetVisible(true);

        // Takes the first item holding this unit asset, so if one unit is listed twice, the first
        // listing's price applies.
        var item = itemsSorted.Find(a => a.unit == baseUnitSO);
        _selectedItem = item;
        SetUnitInfo(_selectedItem);
        // check if you have enough money for the selected item, enable/disable the buy button accordingly
        if (StaticInstance<SaveManager>.Instance.GetPlayerCredits() >= item.price) {
            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.activateUnitAudio);
            buyButton.GetComponent<Button>().interactable = true;
        } else {
            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.rattlesnake);
            buyButton.GetComponent<Button>().interactable = false;
        }
    }

    public void OnClickBuyButton() {
        // Reached when buy is pressed before any unit has been selected.
        if (_selectedItem == null) {
            Debug.LogWarning("clicked button for buy but it should be disabled, selected item is null");
            return;
        }

        // do the buy
        if (StaticInstance<SaveManager>.Instance.GetPlayerCredits() >= _selectedItem.price) {
            
            // The unit is added and the price deducted before PerformSave so the save holds both;
            // the net map refresh follows the save.
            StaticInstance<SoundManager>.Instance.PlaySound(StaticInstance<SoundManager>.Instance.credit);
            StaticInstance<SaveManager>.Instance.AddToPlayerInventory(_selectedItem.unit);
            StaticInstance<SaveManager>.Instance.AddPlayerCredits(-1 *_selectedItem.price);
            // save state (could probably just wait for an autosave, but meh)
            StaticInstance<SaveManager>.Instance.PerformSave();
            StaticInstance<NetMapManager>.Instance.UpdateNetMapSceneFromSaveManagerState();
            // show a popup stating what they got
            StaticInstance<TopLevelGameManager>.Instance.StartAppearPopup(
            (int) (0.3f*Screen.width),
            (int) (0.4f*Screen.height),
            "received",
            "acquired " + _selectedItem.unit.getName(),
            1.0f);
        }

        // check if you have enough money for the selected item, enable/disable the buy button accordingly
        buyButton.GetComponent<Button>().interactable = StaticInstance<SaveManager>.Instance.GetPlayerCredits() >= _selectedItem.price;
    }


    public void SetUnitInfo(SerialShopItem item) {
        // The true argument is the useMask flag.
        unitInfoObj.GetComponent<UnitInfoScript>().SetUnitInfo(item.unit, /*useMask*/ true);
    }


    public void ClearContents() {

        // The info panel is hidden with the old buttons and shown again on the next unit click.
        unitInfoObj.GetComponent<UnitInfoScript>().SetVisible(false);


        foreach (GameObject g in content) {
            Destroy(g);
        }
        content = new List<GameObject>();
    }

    public void GetContent(SerialShopItem[] items) {
        ClearContents();
        // Copies the array so later changes to it do not alter the shop; the caller's order is
        // kept as given.
        this.itemsSorted = new List<SerialShopItem>(items);
        
        DisplayShopItems();
    }


    private void DisplayShopItems() {
        // foreach item we have, display them
        foreach (SerialShopItem item in itemsSorted) {
            var obj = Instantiate(prefab, parentCanvas.transform);
            content.Add(obj);
            obj.GetComponentInChildren<Image>().sprite = item.unit.sprite;
            obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().baseUnitSO = item.unit;
            obj.GetComponentInChildren<BaseUnitImageScrollViewScript>().onClickDelegate = OnClickImplementation;
            // The first text in the prefab, inactive ones included, shows the price: a price of
            // 250 shows "250".
            obj.GetComponentInChildren<TMP_Text>(true).text = item.price.ToString();

            
            // The second text shows the unit name, so the prefab needs at least two TMP_Text
            // children.
            obj.GetComponentsInChildren<TMP_Text>(true)[1].text = item.unit.getName();
        }
    }

    /// <summary>
    /// Ascending tier, then name, as used by SetMasterContent.
    /// </summary>
    public int Sort(BaseUnitSO c1, BaseUnitSO c2) {
        if (c1.tier != c2.tier)
            return c1.tier - c2.tier;
        return c1.name.CompareTo(c2.name);
    }

    // 4 DEBUGGING ONLY
    public void SetMasterContent() {
        // Lists every unit at price 0, so the buy button is enabled whenever credits are at least
        // zero.
        ClearContents();
        
        List<BaseUnitSO> items = StaticInstance<ResourceManager>.Instance.getAllUnits();

        // Sorts the list from getAllUnits in place before wrapping each unit as a shop item.
        items.Sort(Sort);

        itemsSorted.Clear();
        foreach (BaseUnitSO x in items) {
            var sitem = new SerialShopItem();
            sitem.unit = x;
            sitem.price = 0;
            itemsSorted.Add(sitem);
        }
        DisplayShopItems();
    }

}
