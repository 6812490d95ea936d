/*
 * Describes one item a store client may carry: an identifier, a probability that defaults to 100
 * and a count range from lowCount to highCount.
 */
using UnityEngine;

public class StoreClientItem
{
    //Identifier of the item in Resource Database
    public string identifier;

    //Probability
    public int probability = 100;

    //Lowercount
    public int lowCount = 1;

    //High count
    public int highCount = 1;

    /// <summary>
    /// Fixed count: count 3 gives a range of 3 to 3.
    /// </summary>
    public StoreClientItem(string identifier, int count)
    {
        this.identifier = identifier;
        this.lowCount = count;
        this.highCount = count;
    }

    /// <summary>
    /// Probability keeps its default of 100, and nothing checks that lowCount does not exceed
    /// highCount.
    /// </summary>
    public StoreClientItem(string identifier, int lowCount, int highCount)
    {
        this.identifier = identifier;
        this.lowCount = lowCount;
        this.highCount = highCount;
    }


    public StoreClientItem(string identifier, int probability, int lowCount, int highCount)
    {
        this.identifier = identifier;
        this.probability = probability;
        this.lowCount = lowCount;
        this.highCount = highCount;
    }

    
}
