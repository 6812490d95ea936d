/*
 * Pairs a factory that builds a new StoreEvent on each call with an integer named odd and an
 * identifier, and only stores these three values.
 */
using UnityEngine;
using System;

public class StoreEventBlueprint
{
    public Func<StoreEvent> storeEventFunc;
    public int odd;
    public string identifier;
    public StoreEventBlueprint(Func<StoreEvent> storeEventFunc, int odd, string identifier) 
    {
        this.storeEventFunc = storeEventFunc;
        this.odd = odd;
        this.identifier = identifier;
    }
}
