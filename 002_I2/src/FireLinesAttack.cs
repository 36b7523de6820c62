/*
 * A bomb-then-fire-lines attack. A launch drops bombs from 10 units above chosen ground points.
 * Five seconds later, each bomb's current position becomes the crossing point of two fire lines,
 * one aligned with the base position's z and one with its x. The bomb list, base position and
 * damage are shared fields, so a second launch before the countdown ends changes what the first
 * one uses. Spawned lines are tagged so CancelBomb can find them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FireLinesAttack : MonoBehaviour {

    public struct CrossFireLine
    {
        public FireLine mVerticalLine;
        public FireLine mHorizontalLine;
    }

    private const string DEPENDENCY_TAG = "BeastMasterDependency";

    public GameObject m_FireLineVisual;
    public GameObject m_BombVisual;

    private List<Bomb> mBombs;
    private Vector3 m_BasePosition;
    private int m_Damage;


	// Use this for initialization
	void Start () {
        // The list is created here, so launches must come after Start.
        mBombs = new List<Bomb>();
	}

    public void LaunchAttack(int aBombCount, Vector3 aBasePosition, float aRadius, int aDamage)
    {
        m_BasePosition = aBasePosition;
        m_Damage = aDamage;

        for(int i = 0; i < aBombCount; ++i)
        {
            Vector2 tInsideCircle = Random.insideUnitCircle * aRadius;
            SpawnBombAt(aBasePosition + new Vector3(tInsideCircle.x, 0.0f, tInsideCircle.y));
        }

        StartCoroutine("CountDownProcess");
    }


    public void LaunchTwoBombsOnLine(Vector3 aCombatCenter, float aRadius, int aDamage)
    {
        m_BasePosition = aCombatCenter;
        m_Damage = aDamage;

        // Two bombs are placed up to 7 units either side of centre on x, at z offsets of -1 and
        // +5.
        SpawnBombAt(aCombatCenter + new Vector3(Random.Range(-7.0f, 7.0f), 0.0f, -1.0f));
        SpawnBombAt(aCombatCenter + new Vector3(Random.Range(-7.0f, 7.0f), 0.0f, 5.0f));

        StartCoroutine("CountDownProcess");
    }

    private void SpawnBombAt(Vector3 aPosition)
    {
        GameObject tBomb = Instantiate(m_BombVisual) as GameObject;
        Bomb tBombComp = tBomb.GetComponent<Bomb>();
        tBombComp.transform.position = aPosition + new Vector3(0.0f, 10.0f, 0.0f);
        tBombComp.Activate(3.0f, 3.0f, this.OnExplode);
        tBombComp.ShowDangerZone(aPosition);

        mBombs.Add(tBombComp);
    }

    IEnumerator CountDownProcess()
    {
        yield return new WaitForSeconds(5.0f);

        // Positions are read at this moment, so a bomb that moved since spawning gets its lines
        // where it ended up.
        for(int i = 0; i < mBombs.Count; ++i)
        {
            OnCountDown(mBombs[i].transform.position);
        }

        mBombs.Clear();
    }

    /// <summary>
    /// Because this clears the list, a countdown still pending afterwards finds nothing and spawns
    /// no lines.
    /// </summary>
    public void KillBombs()
    {
        for(int i = 0; i < mBombs.Count; ++i)
        {
            mBombs[i].Kill();
        }

        mBombs.Clear();
    }
    public void CancelBomb()
    {

        KillBombs();

        // Fire lines that are already burning carry this tag, so they are destroyed along with
        // anything else tagged with it.
        GameObject[] tBomb = GameObject.FindGameObjectsWithTag(DEPENDENCY_TAG);
        for(int i = 0; i < tBomb.Length; ++i)
        {
            Destroy(tBomb[i].gameObject);
        }
    }

    void OnCountDown(Vector3 aPosition)
    {
        CrossFireLine tLine;

        // Spawn lines
        tLine.mHorizontalLine = Instantiate(m_FireLineVisual).GetComponent<FireLine>();
        // Rotating 90 degrees about up turns this copy across the other one; both are stretched 2x
        // on their local x.
        tLine.mHorizontalLine.transform.Rotate(Vector3.up, 90.0f);
        tLine.mHorizontalLine.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
        tLine.mHorizontalLine.tag = DEPENDENCY_TAG;
        

        tLine.mVerticalLine = Instantiate(m_FireLineVisual).GetComponent<FireLine>();
        tLine.mVerticalLine.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
        tLine.mVerticalLine.tag = DEPENDENCY_TAG;

        tLine.mHorizontalLine.transform.position = aPosition;
        // This line sits at the bomb's x and the base z, and the other line at the base x and the
        // bomb's z.
        tLine.mHorizontalLine.transform.position = new Vector3(aPosition.x, aPosition.y, m_BasePosition.z);
        tLine.mVerticalLine.transform.position = new Vector3(m_BasePosition.x, aPosition.y, aPosition.z);

        tLine.mHorizontalLine.StartBurning(1.0f, 3.0f, m_Damage);
        tLine.mVerticalLine.StartBurning(1.0f, 3.0f, m_Damage);
        
    }

    void OnExplode(Vector3 aPosition)
    {
        AudioManager.Instance.PlaySound("BeastMasterVehicle_Attack05_SFX");
    }


}
