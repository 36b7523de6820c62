using System;

public class CrowdControlledInfo
{
    public string                   ID;
    public Type                     BehaviourType;
    public ECrowdControlPriority    Priority;
    public CrowdControledBehaviour  Behavior;
    public object[]                 Params;

    /// <summary>
    /// Params is an empty array when none are passed; behaviours such as ConfusedBehaviour index into it directly.
    /// </summary>
    public CrowdControlledInfo(string aID, Type aBehaviour = null, ECrowdControlPriority aPriority = ECrowdControlPriority.MAX, params object[] aParams)
    {
        ID = aID;
        BehaviourType = aBehaviour;
        Priority = aPriority;
        Params = aParams;
    }
}
