/*
 * Pairs a resource reference with how many instances to preload.
 */
using FrimaEngine;

[System.Serializable]
public class PreloadingData
{
    public RData Object;
    public int Quantity;
}
