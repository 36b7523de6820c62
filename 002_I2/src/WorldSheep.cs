/*
 * A sheep wanders the world map using a four-state machine. Idle waits a random time. Rotate picks
 * a ground point and turns toward it. Moving walks there. Feared runs away from the object tagged
 * as the world-map fortrex. Awake finds the fortrex and builds the machine. Start then turns off
 * collisions between this sheep and other sheep, and between it and the fortrex. Each frame,
 * Update ticks the machine and then checks the fortrex distance, switching to Feared whenever the
 * fortrex is closer than m_FearDistance.
 */
using UnityEngine;
using FrimaEngine;

public class WorldSheep : MonoBehaviour
{
	private const string WORLD_MAP_FORTREX_TAG = "WorldMapFortrex";
	private const string SHEEP_TAG = "Sheep";

	public Animator m_Animator;
	public Collider m_DestinationDistanceCollider;
	public Collider m_CollisionBox;

	public float m_MinScale = 1.5f;
	public float m_MaxScale = 3.5f;
	public float m_Speed = 5f;
	public float m_FearSpeed = 15f;
	public float m_RotateSpeed = 15f;
	public float m_minMoveDistance = 5f;
	public float m_MaxMoveDistance = 10f;
	public float m_FearDistance = 10f;
	public float m_MinWaitTimeToMove = 5f;
	public float m_MaxWaitTimeToMove = 10f;

	private float m_IdleMoveTimer;
	private float m_IdleMoveInTime;

	private float m_StallTimer;
	private float m_StallTime;

	private GameObject[] m_Sheeps;
	private Vector3 m_Destination;
	private GameObject m_WorldMapFortrex;
	private StateMachineGame m_StateMachine;

	private enum eSheepState
	{
		Idle = 0,
		Moving = 1,
		Rotate = 2,
		Feared = 3,
	}

	private void Awake()
	{
		m_WorldMapFortrex = GameObject.FindGameObjectWithTag(WORLD_MAP_FORTREX_TAG);
		// One random factor is used on all three axes, so the sheep keeps its proportions. With
		// the defaults it ends up between 1.5 and 3.5 times its size.
		float scale = Random.Range(m_MinScale, m_MaxScale);
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
		m_StateMachine = new StateMachineGame();
		InitStateMachine();
	}

	private void Start()
	{
		//disable sheep collision against each other
		m_Sheeps = GameObject.FindGameObjectsWithTag(SHEEP_TAG);
		if (m_Sheeps != null)
		{
			for (int i = 0; i < m_Sheeps.Length; i++)
			{
				// Every object tagged Sheep, this one included, must carry a WorldSheep component.
				// Otherwise GetComponent returns null here.
				Physics.IgnoreCollision(m_CollisionBox, m_Sheeps[i].GetComponent<WorldSheep>().m_CollisionBox);
			}
		}
		//disable sheep collision against fortrex
		Physics.IgnoreCollision(m_CollisionBox, m_WorldMapFortrex.GetComponent<Collider>());
	}

	private void InitStateMachine()
	{
		m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
		m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
		m_StateMachine.AddState(eSheepState.Idle, StateMachineGame.TypeActionState.OnExit, OnExitIdle);

		m_StateMachine.AddState(eSheepState.Moving, StateMachineGame.TypeActionState.OnEnter, OnEnterMoving);
		m_StateMachine.AddState(eSheepState.Moving, StateMachineGame.TypeActionState.Update, OnUpdateMoving);
		m_StateMachine.AddState(eSheepState.Moving, StateMachineGame.TypeActionState.OnExit, OnExitMoving);

		m_StateMachine.AddState(eSheepState.Rotate, StateMachineGame.TypeActionState.OnEnter, OnEnterRotate);
		m_StateMachine.AddState(eSheepState.Rotate, StateMachineGame.TypeActionState.Update, OnUpdateRotate);
		m_StateMachine.AddState(eSheepState.Rotate, StateMachineGame.TypeActionState.OnExit, OnExitRotate);

		m_StateMachine.AddState(eSheepState.Feared, StateMachineGame.TypeActionState.OnEnter, OnEnterFeared);
		m_StateMachine.AddState(eSheepState.Feared, StateMachineGame.TypeActionState.Update, OnUpdateFeared);
		m_StateMachine.AddState(eSheepState.Feared, StateMachineGame.TypeActionState.OnExit, OnExitFeared);

		m_StateMachine.SetState(eSheepState.Idle);
	}

	private void Update()
	{
		if (m_StateMachine != null)
		{
			m_StateMachine.SMUpdate();
			// This runs after the state update, so a nearby fortrex takes over from whatever state
			// the machine just chose.
			FearFortrex();
		}
	}

	private void FixedUpdate()
	{
		if (m_StateMachine != null)
		{
			m_StateMachine.SMFixedUpdate();
		}
	}

	private void LateUpdate()
	{
		if (m_StateMachine != null)
		{
			m_StateMachine.SMLateUpdate();
		}
	}

	private void OnEnterIdle()
	{
		m_IdleMoveTimer = 0f;
		// With the defaults, the sheep idles for a random 5 to 10 seconds before Rotate picks a
		// destination.
		m_IdleMoveInTime = Random.Range(m_MinWaitTimeToMove, m_MaxWaitTimeToMove);
		m_Animator.Play("Take 001");
	}

	private void OnUpdateIdle()
	{
		IdleMoveTimer();
	}

	private void OnExitIdle()
	{

	}

	private void IdleMoveTimer()
	{
		if (m_IdleMoveTimer < m_IdleMoveInTime)
		{
			m_IdleMoveTimer += Time.deltaTime;
		}
		else
		{
			m_StateMachine.SetState(eSheepState.Rotate);
		}
	}

	private void OnEnterMoving()
	{
		m_Animator.Play("Sheep_Walk");
	}

	private void OnUpdateMoving()
	{
		// Arrival means the destination lies inside the collider's axis-aligned bounds. The
		// collider's size therefore sets how close the sheep must get.
		if (m_DestinationDistanceCollider.bounds.Contains(m_Destination))
		{
			m_StateMachine.SetState(eSheepState.Idle);
		}
		else
		{
			Move(m_Destination, m_Speed);
		}
	}

	private void OnExitMoving()
	{

	}

	/// <summary>
	/// Picks a flat direction and steps a random distance between m_minMoveDistance and
	/// m_MaxMoveDistance from the sheep. It then casts a ray down from 100 units above that point
	/// onto the GROUND layer. Example: a sheep at (0,0,0) with direction (3,0,4) normalized to
	/// (0.6,0,0.8) and distance 5 casts from (3,100,4). It makes six attempts, for count 0 through
	/// 5. If none hits ground, it returns the sheep's own position. When aIsRandom is false, every
	/// attempt uses the same direction and only the distance changes.
	/// </summary>
	private Vector3 CalculateDestination(bool aIsRandom = true, Vector3 aDirection = default(Vector3))
	{
		Vector3 destination;
		Vector3 direction;
		Ray ray;
		RaycastHit hit;
		bool isValid = true;
		int count = 0;

		while (isValid)
		{
			if (count > 5)
			{
				return gameObject.transform.position;
			}

			if (aIsRandom)
			{
				direction = new Vector3(Random.Range(-100, 100), 0, Random.Range(-100, 100));
			}
			else
			{
				direction = aDirection;
				direction.y = 0;
			}

			direction.Normalize();
			destination = direction * Random.Range(m_minMoveDistance, m_MaxMoveDistance) + gameObject.transform.position;
			destination.y = gameObject.transform.position.y + 100f;

			ray = new Ray(destination, Vector3.down);
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
			{
				return hit.point;
			}
			count++;
		}

		return gameObject.transform.position;
	}

	private void Move(Vector3 aDestination, float aSpeed)
	{
		gameObject.transform.LookAt(aDestination);
		// MoveTowards never overshoots. Each frame advances at most speed times deltaTime, for
		// example 5 × 0.02 = 0.1 units.
		gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, aDestination, aSpeed * Time.deltaTime);
	}

	private void OnEnterRotate()
	{
		m_Destination = CalculateDestination();
		m_StallTimer = 0f;
		// The stall limit reuses m_MaxWaitTimeToMove. If the turn has not finished within that
		// many seconds, the sheep starts moving anyway.
		m_StallTime = m_MaxWaitTimeToMove;
	}

	private void OnUpdateRotate()
	{
		//aquire a new random direction to look and determine the rotation needed to look that way
		Vector3 forward = m_Destination - transform.position;
		forward.y = 0;
		Quaternion targetRotation = Quaternion.LookRotation(forward);
		//if we are looking at the direction = to the destination, go to the eMoving state
		if (transform.rotation == targetRotation)
		{
			m_StateMachine.SetState(eSheepState.Moving);
		}
		else//keep slerping the look direction/rotation until we are looking at the desired direction
		{
			// The Slerp fraction is m_RotateSpeed times deltaTime, about 0.25 per frame at 60 fps
			// with the default 15. Once it reaches 1, the rotation lands on the target.
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, m_RotateSpeed * Time.deltaTime);
			RotationStallTimer();
		}
	}

	private void RotationStallTimer()
	{
		if (m_StallTimer < m_StallTime)
		{
			m_StallTimer += Time.deltaTime;
		}
		else
		{
			m_StateMachine.SetState(eSheepState.Moving);
		}
	}

	private void OnExitRotate()
	{

	}

	private void OnEnterFeared()
	{
		m_Animator.Play("Sheep_Walk");
		// Doubles the walk animation speed while fleeing. OnExitFeared restores it to 1.
		m_Animator.speed = 2f;
	}

	private void OnUpdateFeared()
	{
		// Entry uses < and exit uses >, so at exactly m_FearDistance the sheep stays in whichever
		// state it is in.
		if (Vector3.Distance(gameObject.transform.position, m_WorldMapFortrex.transform.position) > m_FearDistance)
		{
			m_StateMachine.SetState(eSheepState.Idle);
		}
		else
		{
			Vector3 direction = gameObject.transform.position - m_WorldMapFortrex.transform.position;
			direction.y = 0;
			direction.Normalize();
			// A fresh flee point, directly away from the fortrex, is computed every frame. The
			// sheep steps toward it at m_FearSpeed.
			Move(CalculateDestination(false, direction), m_FearSpeed);
		}
	}

	private void OnExitFeared()
	{
		m_Animator.speed = 1f;
	}

	private void FearFortrex()
	{
		if (Vector3.Distance(gameObject.transform.position, m_WorldMapFortrex.transform.position) < m_FearDistance)
		{
			m_StateMachine.SetState(eSheepState.Feared);
		}
	}
}
