/*
 * Every query follows one path: GetAliveEnemies gathers the registered enemies through AddAlive,
 * which keeps characters that are alive, not excepted and not yet added, and GetAliveCharacters
 * extends that list with the allies and knights. Range queries then filter the list by layer mask
 * and distance, and GetClosest or PickRandom reduce it to one character. Nothing is cached, so
 * each call rebuilds its list from CombatManager's current registrations. Without a CombatManager
 * the lists come back empty and the single-character lookups return null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queries over the characters of the current combat, as CombatManager registers them: the
/// combat-zone enemies, the allies created by powers and the knights. An enemy is alive while it
/// is active and not dead; lists passed as "except" are left out (null is an empty list).
/// Layer masks are tested against the character's gameObject.layer.
/// </summary>
public static class CombatEnemyUtil
{
	/// <summary>Enemies, including the crowd-controlled ones whose layer was changed.</summary>
	private const int DEFAULT_ENEMY_MASK = (int)(LayerMaskConstants.ENEMY | LayerMaskConstants.CROWD_CONTROLLED_CHARACTER);

	#region Lists
	static bool IsAlive(CharacterController aCharacter)
	{
		// activeSelf reads only the object's own flag, so a character under an inactive parent
		// still counts as alive.
		return aCharacter != null && aCharacter.gameObject.activeSelf && !aCharacter.IsDead();
	}

	static bool IsInMask(CharacterController aCharacter, int aLayerMask)
	{
		// The layer becomes a single bit: a character on layer 9 passes only when bit 1 << 9 (512)
		// is set in the mask.
		return (aLayerMask & (1 << aCharacter.gameObject.layer)) != 0;
	}

	static bool IsInRange(CharacterController aCharacter, Vector3 aPosition, float aRange)
	{
		return Vector3.Distance(aCharacter.transform.position, aPosition) <= aRange;
	}

	static void AddAlive(List<CharacterController> aResult, IEnumerable<CharacterController> aSource, List<CharacterController> aExcept)
	{
		foreach (CharacterController lCharacter in aSource)
		{
			// The check on aResult keeps a character found in more than one source list from being
			// added twice.
			if (IsAlive(lCharacter) && (aExcept == null || !aExcept.Contains(lCharacter)) && !aResult.Contains(lCharacter))
			{
				aResult.Add(lCharacter);
			}
		}
	}

	static List<CharacterController> GetAliveEnemies(List<CharacterController> aExcept)
	{
		List<CharacterController> lResult = new List<CharacterController>();
		// With no combat running, the result stays empty instead of failing.
		if (CombatManager.IsInstantiated)
		{
			AddAlive(lResult, CombatManager.Instance.GetEnemyList(), aExcept);
		}
		return lResult;
	}

	/// <summary>Every living character of the combat: enemies, allies and knights.</summary>
	static List<CharacterController> GetAliveCharacters(List<CharacterController> aExcept)
	{
		List<CharacterController> lResult = GetAliveEnemies(aExcept);
		if (CombatManager.IsInstantiated)
		{
			AddAlive(lResult, CombatManager.Instance.GetAllyList(), aExcept);
			// The knight list is converted to CharacterController so the same AddAlive filter can
			// read it.
			AddAlive(lResult, CombatManager.Instance.GetKnightList().ConvertAll<CharacterController>(k => k), aExcept);
		}
		return lResult;
	}

	public static int GetEnemyCount()
	{
		return GetAliveEnemies(null).Count;
	}

	public static List<CharacterController> GetTargetableEnemyList()
	{
		return GetAliveEnemies(null).FindAll(e => e.IsTargetable());
	}

	public static List<CharacterController> GetEnemyAliveListExcept(List<CharacterController> aExcept)
	{
		return GetAliveEnemies(aExcept);
	}

	/// <summary>With aIncludeAllies, the allies created by powers are in the list too.</summary>
	public static List<CharacterController> GetEnemyAliveListExcept(CharacterController aExcept, bool aIncludeAllies)
	{
		// The single excluded character is wrapped in a list so that one exclusion applies to both
		// the enemies and the allies.
		List<CharacterController> lExcept = new List<CharacterController> { aExcept };
		List<CharacterController> lResult = GetAliveEnemies(lExcept);
		if (aIncludeAllies && CombatManager.IsInstantiated)
		{
			AddAlive(lResult, CombatManager.Instance.GetAllyList(), lExcept);
		}
		return lResult;
	}
	#endregion

	#region Range
	public static List<CharacterController> GetEnemiesInRange(Vector3 aPosition, float aRange, List<CharacterController> aExcept = null, int aLayerMask = DEFAULT_ENEMY_MASK)
	{
		// The range test is inclusive, so an enemy exactly aRange away is kept. The default mask
		// also admits crowd-controlled enemies whose layer was changed.
		return GetAliveEnemies(aExcept).FindAll(e => IsInMask(e, aLayerMask) && IsInRange(e, aPosition, aRange));
	}

	public static List<CharacterController> GetEnemiesInRangeExcept(Vector3 aPosition, float aRange, List<CharacterController> aExcept)
	{
		return GetEnemiesInRange(aPosition, aRange, aExcept);
	}

	public static List<CharacterController> GetCharactersInRange(Vector3 aPosition, float aRange, int aLayerMask, List<CharacterController> aExcept)
	{
		return GetAliveCharacters(aExcept).FindAll(c => IsInMask(c, aLayerMask) && IsInRange(c, aPosition, aRange));
	}

	public static CharacterController GetRandomCharacterInRange(Vector3 aPosition, float aRange, int aLayerMask, List<CharacterController> aExcept)
	{
		return PickRandom(GetCharactersInRange(aPosition, aRange, aLayerMask, aExcept));
	}

	public static CharacterController GetRandomEnemyInRange(Vector3 aPosition, float aRange, List<CharacterController> aExcept = null)
	{
		return PickRandom(GetEnemiesInRange(aPosition, aRange, aExcept));
	}

	public static CharacterController GetClosestEnemyInRange(Vector3 aPosition, float aRange, List<CharacterController> aExcept = null)
	{
		return GetClosest(aPosition, GetEnemiesInRange(aPosition, aRange, aExcept));
	}
	#endregion

	#region Closest and random
	static CharacterController GetClosest(Vector3 aPosition, List<CharacterController> aList)
	{
		CharacterController lClosest = null;
		// Starting at float.MaxValue makes an empty list return null.
		float lBestDistance = float.MaxValue;
		for (int i = 0; i < aList.Count; i++)
		{
			// Squared distance ranks characters the same way as distance without a square root.
			// The strict comparison keeps the earlier entry on a tie.
			float lDistance = (aList[i].transform.position - aPosition).sqrMagnitude;
			if (lDistance < lBestDistance)
			{
				lBestDistance = lDistance;
				lClosest = aList[i];
			}
		}
		return lClosest;
	}

	static CharacterController PickRandom(List<CharacterController> aList)
	{
		// The integer Random.Range excludes its upper bound, so the index stays between 0 and
		// Count - 1.
		return aList.Count == 0 ? null : aList[Random.Range(0, aList.Count)];
	}

	public static CharacterController GetClosestEnemy(Vector3 aPosition, List<CharacterController> aExcept = null)
	{
		return GetClosest(aPosition, GetAliveEnemies(aExcept));
	}

	/// <summary>The next link of a chain: the enemy closest to aFrom that the chain has not touched.</summary>
	public static CharacterController GetClosestEnemyInChainStrike(CharacterController aFrom, List<CharacterController> aAlreadyTouched)
	{
		// Without a starting enemy there is nothing to chain from.
		if (aFrom == null)
		{
			return null;
		}
		// The exclusion list is copied so that adding aFrom leaves the caller's list unchanged. No
		// range limit applies, so the closest living enemy anywhere is returned.
		List<CharacterController> lExcept = aAlreadyTouched == null ? new List<CharacterController>() : new List<CharacterController>(aAlreadyTouched);
		lExcept.Add(aFrom);
		return GetClosest(aFrom.transform.position, GetAliveEnemies(lExcept));
	}

	public static CharacterController GetRandomEnemy(List<CharacterController> aExcept = null)
	{
		return PickRandom(GetAliveEnemies(aExcept));
	}

	public static CharacterController GetRandomEnemyExcept(List<CharacterController> aExcept)
	{
		return GetRandomEnemy(aExcept);
	}

	/// <summary>Flat direction from aCharacter to the closest enemy; its forward when there is none.</summary>
	public static Vector3 GetClosestTargetDirection(CharacterController aCharacter)
	{
		// The character is excluded so that it never finds itself when it is on an enemy layer.
		CharacterController lClosest = GetClosestEnemy(aCharacter.transform.position, new List<CharacterController> { aCharacter });
		if (lClosest == null)
		{
			return aCharacter.transform.forward;
		}
		Vector3 lDirection = lClosest.transform.position - aCharacter.transform.position;
		// Zeroing y keeps the direction horizontal. When the closest enemy stands straight above
		// or below, the length is zero, and forward is used instead of normalizing a zero vector.
		lDirection.y = 0f;
		return lDirection.sqrMagnitude > 0f ? lDirection.normalized : aCharacter.transform.forward;
	}
	#endregion

	#region Positions
	public static Vector3 GetRandomPositionAroundPosition(Vector3 aPosition, float aRadius)
	{
		// The circle's x and y map to world x and z, so the point keeps aPosition's height. For
		// example, radius 5 and a unit offset of (0.6, -0.2) give x + 3 and z - 1.
		Vector2 lOffset = Random.insideUnitCircle * aRadius;
		return new Vector3(aPosition.x + lOffset.x, aPosition.y, aPosition.z + lOffset.y);
	}

	public static Vector3 GetRandomPositionAround(Transform aTransform, float aRadius)
	{
		return GetRandomPositionAroundPosition(aTransform.position, aRadius);
	}

	/// <summary>
	/// A point for a falling attack: a random character of aLayerMask within aRange of the caster,
	/// else a random point in that range; raised by aHeight.
	/// </summary>
	public static Vector3 GetRandomZoneTarget(CharacterController aCaster, float aRange, int aLayerMask = (int)LayerMaskConstants.ENEMY, float aHeight = 0f)
	{
		// The caster is excluded so that it never targets itself. When no character of the mask is
		// in range, a random point within aRange of the caster is used instead.
		List<CharacterController> lExcept = new List<CharacterController> { aCaster };
		CharacterController lTarget = GetRandomCharacterInRange(aCaster.transform.position, aRange, aLayerMask, lExcept);
		Vector3 lPosition = lTarget != null ? lTarget.transform.position : GetRandomPositionAround(aCaster.transform, aRange);
		return lPosition + Vector3.up * aHeight;
	}

	public static Vector3 GetRandomZoneTarget(CharacterController aCaster, float aRange, LayerMaskConstants aLayerMask, float aHeight = 0f)
	{
		// The enum overload only casts the mask, so both overloads share one path.
		return GetRandomZoneTarget(aCaster, aRange, (int)aLayerMask, aHeight);
	}
	#endregion
}
