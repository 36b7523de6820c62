/*
 * Effect resource played where the charge attack lands.
 */
using FrimaEngine;

public class AxlData : KnightData
{
    public RData m_ChargeAttackImpact;
}
