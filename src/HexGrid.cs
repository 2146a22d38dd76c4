/*
 * Animates and recolours the RegularPolygon hexes under this object. Gather rebuilds the hexes
 * list from every child polygon, inactive ones included, and each animation calls it first so it
 * acts on the current children. RunAnim grows all hexes with one shared tween, while
 * RunAnimStaggered gives each hex its own tween.
 */
using System.Collections.Generic;
using UnityEngine;
using Shapes;
using System.Linq;
using EasyButtons;
using UnityEngine.UI;
public class HexGrid : MonoBehaviour
{
    // 2 different anims; 1st is sequential by row; 2nd is staggered, sequential by column, -> rows can be dual

    
    // we assume always has 10
    public int rows = 10;
    public int columns = 10;
    public Color color;
    public float padding;
    public List<RegularPolygon> hexes = new List<RegularPolygon>();



    public GameObject prefab;

    public void Start() {
        prefab.SetActive(false);
    }

    [Button]
    public void RunAnim() {
        Gather();

        // A single tween scales every hex together from 0.01 to 1 over 0.5 seconds.
        LeanTween.value(gameObject, (float flt) => {
            foreach (RegularPolygon r in hexes) {
                r.gameObject.transform.localScale = new Vector3(flt, flt, flt);
            }
        }, 0.01f, 1f, 0.5f).setEase(LeanTweenType.easeOutCubic);

        
    }

    [Button]
    public void RunAnimStaggered() {
        Gather();

        float delay = 0;

        // Every tween starts at once; the running delay only lengthens each duration, so the first
        // hex takes 0.58 s, the tenth 1.3 s.
        foreach (RegularPolygon hex in hexes) {
            delay+=0.08f;
            LeanTween.value(gameObject, (float flt) => {
                hex.gameObject.transform.localScale = new Vector3(flt, flt, flt);
            }, 0.01f, 1f, 0.5f + delay).setEase(LeanTweenType.easeOutCubic);
        }
    }





    [Button]
    public void RegenerateGrid() {
    }

    public void Gather() {
        hexes = new List<RegularPolygon>();

        RegularPolygon[] _hexes = GetComponentsInChildren<RegularPolygon>(true);
        hexes.AddRange(_hexes.ToList());
    }

    public void DestroyAll() {
        Gather();
        foreach (RegularPolygon hex in hexes) {
            // Only the RegularPolygon component is destroyed here; its GameObject stays in the
            // hierarchy.
            DestroyImmediate(hex);
        }

        hexes.Clear();
    }

    


    [Button]
    public void SetColor() {
        SetColor(color);
    }

    public void SetColor(Color c) {
        foreach (Line line in GetComponentsInChildren<Line>()) {
            line.Color = c;
        }

        // Without the includeInactive argument, lines and hexes on inactive objects keep their old
        // colour.
        foreach (RegularPolygon hex in GetComponentsInChildren<RegularPolygon>()) {
            hex.Color = c;
        }
    }
}
