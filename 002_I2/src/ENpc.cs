/*
 * Named NPC entries, each pairing a resource reference under Combat/NPC with a name; AVA is the
 * one shared static entry.
 */
using FrimaEngine;
using UnityEngine;

public class ENpc
{
    public static string BASE_NPC_PATH = "Combat/NPC";
    public static ENpc AVA = new ENpc(new RData(BASE_NPC_PATH, "AvaRigged", typeof(GameObject)), "Ava");

    private RData mRData;
    private string mName;

    public RData GetRData() {return mRData;}
    public string GetName() {return mName;}

    public ENpc(RData aRData, string aName)
    {
        mRData = aRData;
        mName = aName;
    }
}
