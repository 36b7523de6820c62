/*
 * Base for Jestro's phase components, which fill mActions with cooldown-driven actions. While
 * Jestro is idle or fleeing, and neither KO nor paused, Update ticks every cooldown and queues the
 * state of each expired action. It then applies at most one queued state per frame. Entering idle
 * resets expired actions to their full cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class JestroPhase : MonoBehaviour
{
	protected Jestro mJestro;

	protected List<JestroActionData> mActions = new List<JestroActionData>();

	protected List<ENEMY_STATE> mStateStack = new List<ENEMY_STATE>();

	public virtual void Init(Jestro aRef)
	{
		// This uses mJestro, not aRef, so subclasses must assign mJestro before calling base.Init.
		mJestro.EnterIdle += new Action(OnEnterIdle);
	}

	public virtual void SummonEnemies(Vector3 aSpawnPos)
	{
	}

	protected void OnEnterIdle()
	{
		for (int i = 0; i < this.mActions.Count; i++)
		{
			if (this.mActions[i].TimeLeft <= 0f)
			{
				this.mActions[i].TimeLeft = this.mActions[i].Cooldown;
			}
		}
	}

	private void Update()
	{
		if (this.mJestro.CompareState(ENEMY_STATE.IDLE) || this.mJestro.CompareState(ENEMY_STATE.FLEE))
		{
			if (!this.mJestro.CompareState(ENEMY_STATE.KO) && !this.mJestro.IsPaused)
			{
				for (int i = 0; i < this.mActions.Count; i++)
				{
					this.mActions[i].RunCooldown();
					if (this.mActions[i].TimeLeft <= 0f)
					{
						// An action whose timer stays at or below zero is queued again on each
						// such frame; its timer resets only in OnEnterIdle.
						this.mStateStack.Add((ENEMY_STATE)this.mActions[i].State);
					}
				}
				this.ProcessAttackStack();
			}
		}
	}

	private void ProcessAttackStack()
	{
		if (this.mStateStack.Count == 0)
		{
			return;
		}
		this.mJestro.SetState(this.mStateStack[0]);
		this.mStateStack.RemoveAt(0);
	}
}
