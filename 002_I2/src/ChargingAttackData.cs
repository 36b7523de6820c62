/*
 * Swirl FX, weapon glow color and fadeout time for the charging attack.
 */
using FrimaEngine;
using UnityEngine;

public class ChargingAttackData : PowerData {
  public RData		m_SwirlFX;
  public Color 		m_WeaponFXColor 		    = Color.red;
  public float 		m_FadeoutTime 		      = 2f;
}
