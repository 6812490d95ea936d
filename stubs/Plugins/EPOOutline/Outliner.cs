// Stands in for EPOOutline (Easy Performant Outline): the camera's Outliner and the per-object Outlinable with its
// outline parameters. Nothing is drawn; the components keep their enabled state and settings.
using UnityEngine;

namespace EPOOutline
{
    public class Outliner : MonoBehaviour { }

    public class OutlineProperties
    {
        public Color Color = Color.yellow;
        public float BlurShift = 1f;
        public float DilateShift = 1f;
    }

    public class Outlinable : MonoBehaviour
    {
        public OutlineProperties OutlineParameters { get; } = new OutlineProperties();
    }
}
