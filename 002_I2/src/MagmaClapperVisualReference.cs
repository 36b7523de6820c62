/*
 * Scene anchors: the spit origin, plus chimney launch and landing points paired by index.
 */
using UnityEngine;

public class MagmaClapperVisualReference : EnemyVisualReference
{
    #region Public Variables
    public Transform Mouth;
    public Transform[] Chimney;
    public Transform[] ChimneyLanding;
    #endregion
}
