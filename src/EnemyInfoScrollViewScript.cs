/*
 * Rebuilds a scrolling list with one instantiated entry per unit definition. Each entry shows the
 * unit's sprite and its stats through UnitInfoScript, with flavor text turned off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EnemyInfoScrollViewScript : MonoBehaviour
{
    List<GameObject> _contents = new List<GameObject>();
    [SerializeField]
    private GameObject _contentObject;
    List<BaseUnitSO> _myUnits;

    [SerializeField]
    private GameObject _prefab;

    private void ClearContents()
    {
        foreach (var g in _contents)
        {
            Destroy(g);
        }
        // Unity destroys these objects at the end of the frame; replacing the list drops the old
        // references, so the next SetContent starts from an empty list.
        _contents = new List<GameObject>();
    }

    public void SetContent(List<BaseUnitSO> list)
    {
        ClearContents();
        _myUnits = list;
        foreach (var s in _myUnits)
        {
            AddPrefabToScroll(s);
        }
    }

    private void AddPrefabToScroll(BaseUnitSO u)
    {
        GameObject g = Instantiate(_prefab, _contentObject.transform);
        _contents.Add(g);
        // The first Image found in the entry's hierarchy gets the sprite, so the prefab must
        // contain at least one Image.
        g.GetComponentsInChildren<UnityEngine.UI.Image>()[0].sprite = u.sprite;

        var usi = g.GetComponentInChildren<UnitInfoScript>();
        usi.SetUnitInfo(u, false);
    }

}
