using UnityEngine;
using Shapes;

public class Hex3Script : MonoBehaviour
{
    public Color color;
    // Start is called before the first frame update
    void Start() {
        
    }

    [EasyButtons.Button]
    public void SetColor() {
        SetColor(color);
    }

    public void SetColor(Color c) {
        foreach (Line line in GetComponentsInChildren<Line>()) {
            line.Color = c;
        }

        foreach (RegularPolygon hex in GetComponentsInChildren<RegularPolygon>()) {
            hex.Color = c;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
