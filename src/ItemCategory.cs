/*
 * Holds a category's identity, text and a set of member item strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCategory
{
    public string identifier;
    public string name;
    public string description;

    public HashSet<string> items;
}
