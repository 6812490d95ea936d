/*
 * Handler for a single click, which IHoldClickable extends for press-and-hold input.
 */
using UnityEngine;


public interface IClickable
{
    void OnClick();
}
