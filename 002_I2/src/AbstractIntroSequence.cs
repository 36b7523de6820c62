using UnityEngine;
using System;

/// <summary>
/// base class for intro.
/// </summary>

public class AbstractIntroSequence : MonoBehaviour
{
	/// <summary>
	/// The knights start position.
	/// In the editor scene.
	/// Empty game object on the left or right, rotated to point toward the center of the arena
	/// </summary>
	public Transform KnightStartPos;

	/// <summary>
	/// The data to load before playing the intro
	/// </summary>
	public FrimaEngine.RData DataToPreload;

	/// <summary>
	/// Raised through the Notify methods below. Having no listeners is allowed.
	/// </summary>
	public event Action OnSequenceCompleted;
	public event Action OnPreKnightSpawnSequenceDone;

	public virtual void PlayMoveKnights()
	{}

	/// <summary>
	/// The base only moves this object to the player spawn point. Overrides that skip base keep the
	/// scene position.
	/// </summary>
	public virtual void Play()
	{
		transform.position = CombatManager.Instance.GetPlayerSpawnPoint();
	}

	protected void NotifyOnSequenceCompleted()
	{
		if(OnSequenceCompleted != null)
		{
			OnSequenceCompleted();
		}
	}

	protected void NotifyOnPreKnightSpawnSequenceDone()
	{
		if(OnPreKnightSpawnSequenceDone != null)
		{
			OnPreKnightSpawnSequenceDone();
		}
	}

	/// <summary>
	/// Checks the field only. PreloadData returns null in the base class whatever this says.
	/// </summary>
	public bool HasDataToPreload()
	{
		return DataToPreload != null;
	}

	public virtual FrimaEngine.RData PreloadData()
	{
		return null;
	}
}
