/*
 * Plays a fixed test sequence of Animator triggers at start: a melee attack, then a block, then a
 * ground-pound power, with each coroutine starting the next by name.
 */
using UnityEngine;
using System.Collections;

public class ToyAnimTests : MonoBehaviour
{
	private Animator mAnimator;

	private void Start()
	{
		mAnimator = GetComponent<Animator>();
		StartCoroutine("ShowMeleeAttack");
	}

	IEnumerator ShowMeleeAttack()
	{
		yield return new WaitForSeconds(1.0f);
		mAnimator.SetTrigger("StartMeleeAttack");
		yield return new WaitForSeconds(2.0f);
		mAnimator.SetTrigger("MeleeHit");
		yield return new WaitForSeconds(2.0f);
		mAnimator.SetTrigger("MeleeJumpBack");
		yield return new WaitForSeconds(2.0f);
		StartCoroutine("ShowBlock");
	}

	IEnumerator ShowBlock()
	{
		yield return new WaitForSeconds(1.0f);
		mAnimator.SetTrigger("StartBlock");
		yield return new WaitForSeconds(1.5f);
		mAnimator.SetTrigger("BlockHit");
		yield return new WaitForSeconds(2.0f);
		mAnimator.SetTrigger("StopBlock");
		// Unlike the melee step, this chains straight after StopBlock, though the ground-pound
		// step waits its own second before its first trigger.
		StartCoroutine("PowerActivateGroundPound");
	}

	IEnumerator PowerActivateGroundPound()
	{
		yield return new WaitForSeconds(1.0f);
		mAnimator.SetTrigger("StartPower");
		yield return new WaitForSeconds(1.5f);
		mAnimator.SetTrigger("PowerActivateGP");
	}

	private void Update()
	{
	}
}
