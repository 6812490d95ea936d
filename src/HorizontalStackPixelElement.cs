/*
 * Declares a class with no members and no behavior.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

public class HorizontalStackPixelElement {
   
}
