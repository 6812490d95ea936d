// Stands in for EPOOutline's Outliner: the camera outline effect component; only enabled/disabled here.
using UnityEngine;

namespace EPOOutline
{
    public class Outliner : MonoBehaviour { }
}
