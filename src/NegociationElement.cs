using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses must supply the tool ID, the tool flag and the negociation data. The base Start and
/// Update do nothing.
/// </summary>
public abstract class NegociationElement : MonoBehaviour
{
    public abstract string GetNegociationToolID();
    public abstract bool IsNegociationTool();
    public abstract List<NegociationData> GetNegociationData();

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
