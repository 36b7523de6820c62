// Stand-in for the maker's engine library (FrimaEngine): the state machines StateMachineGame and StateMachine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	// States are keyed by the int value of any enum; each state has actions per TypeActionState.
	public class StateMachineGame
	{
		public enum TypeActionState
		{
			OnEnter,
			Update,
			OnExit,
			FixedUpdate,
			LateUpdate,
		}

		private readonly Dictionary<int, Action[]> mStates = new Dictionary<int, Action[]>();
		private int mCurrent = -1;
		private int mNext = -1;
		private float mTimer;
		private bool mExiting;

		public int CurrentState { get { return mCurrent; } }
		public int NextState { get { return mNext; } }
		public float StateTimer { get { return mTimer; } }

		private static int Key(Enum aState) { return Convert.ToInt32(aState); }

		public void AddState(Enum aState, TypeActionState aType = TypeActionState.OnEnter, Action aAction = null)
		{
			Action[] lActions;
			if (!mStates.TryGetValue(Key(aState), out lActions)) mStates[Key(aState)] = lActions = new Action[5];
			if (aAction != null) lActions[(int)aType] += aAction;
		}

		public void RemoveState(Enum aState, TypeActionState aType, Action aAction)
		{
			Action[] lActions;
			if (mStates.TryGetValue(Key(aState), out lActions)) lActions[(int)aType] -= aAction;
		}

		public bool CompareState(Enum aState) { return mCurrent == Key(aState); }

		// Runs OnExit of the current state (NextState is the new one meanwhile), then OnEnter of the new one.
		public void SetState(Enum aState, bool aForce = false)
		{
			int lNew = Key(aState);
			if (lNew == mCurrent && !aForce) return;
			if (!mStates.ContainsKey(lNew)) UnityEngine.Debug.LogWarning("StateMachine: state not added: " + aState);
			mNext = lNew;
			if (mExiting) return; // OnExit redirected the transition in progress
			mExiting = true;
			Run(mCurrent, TypeActionState.OnExit);
			mExiting = false;
			mCurrent = mNext;
			mNext = -1;
			mTimer = 0f;
			Run(mCurrent, TypeActionState.OnEnter);
		}

		private void Run(int aState, TypeActionState aType)
		{
			Action[] lActions;
			if (aState != -1 && mStates.TryGetValue(aState, out lActions) && lActions[(int)aType] != null) lActions[(int)aType]();
		}

		public void SMUpdate()
		{
			mTimer += Time.deltaTime;
			Run(mCurrent, TypeActionState.Update);
		}

		public void SMFixedUpdate() { Run(mCurrent, TypeActionState.FixedUpdate); }
		public void SMLateUpdate() { Run(mCurrent, TypeActionState.LateUpdate); }
	}

	// The same machine under its other name, with its own nested TypeActionState.
	public class StateMachine : StateMachineGame
	{
		public new enum TypeActionState
		{
			OnEnter,
			Update,
			OnExit,
			FixedUpdate,
			LateUpdate,
		}

		public void AddState(Enum aState, TypeActionState aType, Action aAction) { AddState(aState, (StateMachineGame.TypeActionState)aType, aAction); }
		public void RemoveState(Enum aState, TypeActionState aType, Action aAction) { RemoveState(aState, (StateMachineGame.TypeActionState)aType, aAction); }
	}
}
