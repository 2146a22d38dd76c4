using EasyButtons;
using UnityEngine;

public class PharmhausAnim : MonoBehaviour
{
    // Start is called before the first frame update
    void Start() {
        
    }

    [Button]
    public void RunAnimation() {
        foreach (HexGrid h in GetComponentsInChildren<HexGrid>()) {
            h.RunAnimStaggered();
        }

        foreach (Petri p in GetComponentsInChildren<Petri>()) {
            // Each Petri grows in from 3.5 times its size and moves in from a fixed offset, back
            // to its original transform.
            Component colorSet = p;
            // A Petri still tweening keeps its run, so its mid-tween transform is not taken as
            // the target.
            if (LeanTween.isTweening(colorSet.gameObject)) continue;
            float time = Random.Range(1.3f, 1.6f);

            // scale
            Vector3 og = colorSet.gameObject.transform.localScale;
            colorSet.gameObject.transform.localScale = Vector3.one * 3.5f;
            LeanTween.scale(colorSet.gameObject, og, time).setEase(LeanTweenType.easeOutCubic);

            
            // move
            Vector3 loc = colorSet.gameObject.transform.localPosition;
            colorSet.gameObject.transform.localPosition = new Vector3(-2f, 2.5f, 0f);
            LeanTween.moveLocal(colorSet.gameObject,  loc, time).setEase(LeanTweenType.easeOutExpo);
        }
    }
}
