/*
 * Picks a trail effect by the terrain under the object. Every 0.25 s it casts down against the
 * listed terrain colliders in order, and the first one hit chooses dust, water or grass. On a
 * change it spawns the new effect as a child. Older effects move from m_FxList to m_FxToStopList,
 * stop emitting and return to the pool after one second.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class FortrexTerrainFX : UnityBehaviour
{
	#region Constants

	private const float		RAYCAST_INTERVAL	= 0.25f;
	private const float		DISAPPEAR_DELAY		= 1.0f;

	private const int		NO_HIT_INDEX		= -1;

	#endregion


	#region Members

	/// <summary>
	/// Index order matters: 0 dust, 1 water, 2 grass. Where terrains overlap, the lower index wins.
	/// </summary>
	public MeshCollider[]			m_ListOfTerrains		= new MeshCollider[3];

	private int						m_HitIndex;
	private int						m_LastHitIndex;

	private float					m_Time;

	private List<GameObject>		m_FxList;
	private List<GameObject>		m_FxToStopList;

	#endregion

	#region Cleanup

	/// <summary>
	/// Coroutines stop first, so effects still fading are pooled here from m_FxToStopList and not
	/// again by DestroyOldFx.
	/// </summary>
	protected override void OnDestroy()
	{
		StopAllCoroutines();

		{
			int	count = m_FxList.Count;
			for (int i = 0; i < count; ++i)
			{
				MonoSingleton<FXManager>.Instance.AddToPool(m_FxList[i], "Map");
			}
		}

		{
			int	count = m_FxToStopList.Count;
			for (int i = 0; i < count; ++i)
			{
				MonoSingleton<FXManager>.Instance.AddToPool(m_FxToStopList[i], "Map");
			}
		}

		base.OnDestroy();
	}

	#endregion

	#region MonoBehaviour Methods

	private void	Awake()
	{
		m_FxList		= new List<GameObject>();
		m_FxToStopList	= new List<GameObject>();

		m_HitIndex		= NO_HIT_INDEX;
		m_LastHitIndex	= NO_HIT_INDEX;
	}

	private void	Start()
	{
		// Turns off collisions between the ignored-colliders layer and all 32 layers.
		for (int i = 0; i <= 31; i++)
		{
			Physics.IgnoreLayerCollision(LayerConstants.IGNORED_COLLIDERS, i);
		}
	}

	private void	Update()
	{
		// Sampling happens on the frame after the timer passes the interval, and the timer then
		// resets to zero.
		if (m_Time < RAYCAST_INTERVAL)
		{
			m_Time += Time.deltaTime;
			return;
		}

		m_Time = 0.0f;

		m_HitIndex = NO_HIT_INDEX;

		for (int i = 0; i < m_ListOfTerrains.Length; ++i)
		{
			Ray			ray = new Ray(transform.position, -Vector3.up);
			RaycastHit	hit;

			if (m_ListOfTerrains[i].Raycast(ray, out hit, Mathf.Infinity))
			{
				m_HitIndex = i;
				break;
			}
		}

		// A miss keeps the current effect, and staying on the same terrain spawns nothing new.
		if (m_HitIndex != m_LastHitIndex && m_HitIndex != NO_HIT_INDEX)
		{
			m_LastHitIndex = m_HitIndex;

			switch (m_HitIndex)
			{
				case 0:		AddFx(EFX.FORTREX_DUST);	break;

				case 1:		AddFx(EFX.FORTREX_WATER);	break;

				case 2:		AddFx(EFX.FORTREX_GRASS);	break;

				default:	break;
			}

			if (m_FxList.Count > 1)
			{
				ManageOldFx();
			}
		}
	}

	#endregion

	private void	AddFx(EFX a_Fx)
	{
		GameObject	fx = MonoSingleton<FXManager>.Instance.PlayFX(a_Fx, transform.position, Vector3.forward, 0, "Map").gameObject;
		fx.SetActive(false);

		// The effect is reparented keeping its world position while inactive, then reactivated as
		// a child so it follows this object.
		fx.transform.SetParent(transform, true);
		fx.SetActive(true);
		m_FxList.Add(fx);
	}

	/// <summary>
	/// Queues every effect but the newest. Each queued effect still in m_FxList is removed from it
	/// and starts fading, and the Contains check stops a fade from starting twice. Entries leave
	/// m_FxToStopList only after the delay, so the loop's count stays valid.
	/// </summary>
	private void	ManageOldFx()
	{
		{
			int	count = m_FxList.Count;
			for (int i = 0; i < count - 1; ++i)
			{
				if (!m_FxToStopList.Contains(m_FxList[i]))
				{
					m_FxToStopList.Add(m_FxList[i]);
				}
			}
		}

		{
			int	count = m_FxToStopList.Count;
			for (int i = 0; i < count; ++i)
			{
				if (m_FxList.Contains(m_FxToStopList[i]))
				{
					m_FxList.Remove(m_FxToStopList[i]);

					StartCoroutine(DestroyOldFx(m_FxToStopList[i]));
				}
			}
		}
	}

	private System.Collections.IEnumerator	DestroyOldFx(GameObject a_Fx)
	{
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(a_Fx);

		float	time = 0.0f;

		while (time < DISAPPEAR_DELAY)
		{
			time += Time.deltaTime;

			yield return 0;
		}

		m_FxToStopList.Remove(a_Fx);
		MonoSingleton<FXManager>.Instance.AddToPool(a_Fx, "Map");
	}
}
