using System.Collections.Generic;
using UnityEngine;

public interface MachineryContainer : PixelElement
{
    //Given a pixel window, gather any other pixel windows within it connected by children GameItems
    //IE: Recursively gets all "children" windows from a given window
    void CollectStorage(List<GraphNodeStorage> list);

    MachineryStorageOwner owner { get; set; }
}

public interface MachineryStorageOwner : GraphNodeStorage
{
    void RelinkStorage();
}
