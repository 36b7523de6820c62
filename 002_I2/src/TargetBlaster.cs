/*
 * Keeps a HUD marker pinned over an enemy. Each frame it reads the enemy's hit-FX anchor and adds
 * a height and depth offset. It turns that world point into a screen point through the combat
 * camera, then back into a world point in front of the HUD camera. When the enemy dies, the marker
 * returns to the "Power" pool.
 */
using FrimaEngine;
using UnityEngine;
public class TargetBlaster : MonoBehaviour
{
	private GameObject mEnemy;

	private GameObject mEnergyBlast;

	private EnemyController mEnemyController;

	private Transform targetPos;

	private Vector3 pos;

	private Camera mHudCamera;

	/// <summary>
	/// The offsets start at one unit and become two for BIG target types, which places the marker
	/// higher over large enemies.
	/// </summary>
	private float mOffsetY = 1f;

	private float mOffsetZ = 1f;

	public TargetBlaster()
	{
	}

	public void Init(GameObject aEnemy, TargetBlasterData aTypedPowerData, Camera aHudCamera)
	{
		this.mEnemy = aEnemy;
		this.mEnemyController = this.mEnemy.gameObject.GetComponent<EnemyController>();
		if (this.mEnemyController.GetData().TargetType == ETargetType.BIG)
		{
			this.mOffsetZ = 2f;
			this.mOffsetY = 2f;
		}
		this.mHudCamera = aHudCamera;
		this.targetPos = this.mEnemy.GetComponent<CharacterVisualReference>().HitFXParent;
	}

	private void Update()
	{
		// Before Init the controller is null, so the marker stays where it is.
		if (this.mEnemyController != null)
		{
			if (this.mEnemyController.IsDead())
			{
				MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "Power");
				return;
			}
			// Example: an anchor at (0, 1.5, 4) on a BIG enemy gives (0, 3.5, 6) before
			// projection.
			this.pos = this.targetPos.position;
			this.pos.y += this.mOffsetY;
			this.pos.z += this.mOffsetZ;
			base.transform.position = this.CreateUIPosition(this.pos);
		}
	}

	private Vector3 CreateUIPosition(Vector3 aPos)
	{
		Vector2 vector = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CombatManager>.Instance.GetCamera, aPos);
		// A depth of 1 places the marker one unit in front of the HUD camera, on the screen point
		// where the combat camera sees the enemy.
		return this.mHudCamera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, 1f));
	}
}
