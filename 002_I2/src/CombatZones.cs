/*
 * Asset listing resource references for entrance, middle, transition and exit combat zone parts.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class CombatZones : ScriptableObject
{
    public List<RData> EntranceParts;
    public List<RData> MiddleParts;
    public List<RData> TransitionParts;
    public List<RData> ExitParts;
}
