/*
 * Empty MonoBehaviour that declares no members beyond its Unity base.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
}
