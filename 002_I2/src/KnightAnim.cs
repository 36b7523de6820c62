/*
 * Holds the three effect resources one knight hologram uses: a portal when it appears, a trail
 * while it flies, and a trail while it rises.
 */
using UnityEngine;
using FrimaEngine;

public class KnightAnim
{
    public RData Portal;
    public RData Trail;
    public RData RiseTrail;

    public KnightAnim(RData aPortal, RData aTrail, RData aRiseTrail)
    {
        Portal = aPortal;
        Trail = aTrail;
        RiseTrail = aRiseTrail;
    }
}
