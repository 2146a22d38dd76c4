// Stand-in for the Shapes asset: shape components that keep their colour and draw nothing.
using UnityEngine;

namespace Shapes
{
    public class ShapeRenderer : MonoBehaviour
    {
        public Color Color = Color.white;
    }
    public class Line : ShapeRenderer { }
    public class Polyline : ShapeRenderer { }
    public class RegularPolygon : ShapeRenderer { }
}
