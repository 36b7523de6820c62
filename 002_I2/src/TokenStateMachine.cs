/*
 * Runs a queue of tokens against a set of registered enum states. Update, called repeatedly,
 * either waits for the running token to report completion or picks the first waiting token whose
 * condition accepts the current state. A picked token leaves the queue, becomes the running token
 * and has its action invoked with itself; something must then call ActionCompleted, after which
 * the next Update moves to the token's success or failed state and disposes it. Only one token
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete("You should use the CommandQueue with a StateMachine instead.")]
public class TokenStateMachine : IDisposable
{
	/// <summary>
	/// Registered states; SetNewState only moves to states in this list.
	/// </summary>
	private List<Enum> m_States;

	/// <summary>
	/// Waiting tokens in insertion order; Update scans them first to last, so earlier tokens win
	/// ties.
	/// </summary>
	private List<Token> m_UnconsumedTokens;

	/// <summary>
	/// Null until AddState with setAsCurrentState or a completed token sets it; each consumption
	/// condition receives it.
	/// </summary>
	private Enum m_CurrentState;

	/// <summary>
	/// Token whose action is under way; while it is set, no waiting token is considered.
	/// </summary>
	private Token m_CurrentToken;

	public Enum CurrentState
	{
		get
		{
			return m_CurrentState;
		}
	}

	public TokenStateMachine()
	{
		m_States = new List<Enum>();
		m_UnconsumedTokens = new List<Token>();
	}

	/// <summary>
	/// Disposes the waiting tokens and the running one, then drops every reference; afterwards the
	/// lists are null and the instance can't be reused.
	/// </summary>
	public void Dispose()
	{
		if (m_States != null)
		{
			m_States.Clear();
			m_States = null;
		}

		if (m_UnconsumedTokens != null)
		{
			ClearToken();
			m_UnconsumedTokens = null;
		}

		if (m_CurrentToken != null)
		{
			m_CurrentToken.Dispose();
			m_CurrentToken = null;
		}

		m_CurrentState = null;
	}

	/// <summary>
	/// Moves to SuccessState or FailedState according to IsSuccess; a null target keeps the current
	/// state, and an unregistered target throws InvalidOperationException.
	/// </summary>
	private void SetNewState(Token currentToken)
	{
		if (currentToken.IsSuccess && currentToken.SuccessState != null)
		{
			if (!HasState(currentToken.SuccessState))
			{
				throw new InvalidOperationException(string.Format("The state '{0}' do not exist.", currentToken.SuccessState));
			}

			m_CurrentState = currentToken.SuccessState;
		}
		else if (!currentToken.IsSuccess && currentToken.FailedState != null)
		{
			if (!HasState(currentToken.FailedState))
			{
				throw new InvalidOperationException(string.Format("The state '{0}' do not exist.", currentToken.FailedState));
			}

			m_CurrentState = currentToken.FailedState;
		}
	}

	/// <summary>
	/// A duplicate state throws ArgumentException; when several calls pass setAsCurrentState, the
	/// last one decides the current state.
	/// </summary>
	public void AddState(Enum state, bool setAsCurrentState = false)
	{
		if (HasState(state))
		{
			throw new ArgumentException(string.Format("State is already added '{0}'.", state));
		}

		m_States.Add(state);

		if (setAsCurrentState)
		{
			m_CurrentState = state;
		}
	}

	public bool HasState(Enum state)
	{
		return m_States.Contains(state);
	}

	/// <summary>
	/// This overload defaults keepOnConditionFailed to true, while SimpleToken's own constructor
	/// defaults it to false.
	/// </summary>
	public void AddToken(Func<Enum, bool> consumptionCondition, Action<Token> tokenAction, Enum successState = null, Enum failedState = null, bool keepOnConditionFailed = true)
	{
		SimpleToken token = new SimpleToken(consumptionCondition, tokenAction, successState, failedState, keepOnConditionFailed);
		AddToken(token);
	}

	public void AddToken(Token token)
	{
		m_UnconsumedTokens.Add(token);
	}

	/// <summary>
	/// Disposes each waiting token before emptying the list; the running token is not touched.
	/// </summary>
	public void ClearToken()
	{
		for (int i = 0; i < m_UnconsumedTokens.Count; i++)
		{
			m_UnconsumedTokens[i].Dispose();
		}

		m_UnconsumedTokens.Clear();
	}

	public void Update()
	{
		if (m_CurrentToken != null)
		{
			// Completion is checked only here, so the state changes on the Update after
			// ActionCompleted, never inside it.
			if (m_CurrentToken.IsCompleted)
			{
				SetNewState(m_CurrentToken);

				m_CurrentToken.Dispose();
				m_CurrentToken = null;
			}
		}
		else
		{
			// Act on the unconsumed token instead
			List<Token> tokenToRemove = new List<Token>();

			// Example: with queue [A, B], A's condition false and not kept, B's true, A is
			// disposed and marked, B is picked, and A is removed after the loop, since the list
			// can't change while enumerated; B's own removal is followed at once by break.
			foreach (Token unconsumedToken in m_UnconsumedTokens)
			{
				if (unconsumedToken.ConsumptionCondition(m_CurrentState))
				{
					m_UnconsumedTokens.Remove(unconsumedToken);

					m_CurrentToken = unconsumedToken;
					// The action runs synchronously with the token so it can call ActionCompleted,
					// even right away; completion is still only seen on the next Update.
					m_CurrentToken.TokenAction(m_CurrentToken);

					break;
				}
				else if (!unconsumedToken.KeepOnConditionFailed)
				{
					unconsumedToken.Dispose();
					tokenToRemove.Add(unconsumedToken);
				}
			}

			for (int i = 0; i < tokenToRemove.Count; i++)
			{
				m_UnconsumedTokens.Remove(tokenToRemove[i]);
			}

			tokenToRemove.Clear();
		}
	}

	public abstract class Token : IDisposable
	{
		private Func<Enum, bool> m_ConsumptionCondition;
		private Action<Token> m_TokenAction;

		private Enum m_SuccessState;
		private Enum m_FailedState;

		private bool m_IsCompleted;
		private bool m_IsSuccess;

		/// <summary>
		/// Starts true, but Init always overwrites it with its argument.
		/// </summary>
		private bool m_KeepOnConditionFailed = true;

		public Func<Enum, bool> ConsumptionCondition
		{
			get
			{
				return m_ConsumptionCondition;
			}
		}

		public Action<Token> TokenAction
		{
			get
			{
				return m_TokenAction;
			}
		}

		public Enum SuccessState
		{
			get
			{
				return m_SuccessState;
			}
		}

		public Enum FailedState
		{
			get
			{
				return m_FailedState;
			}
		}

		public bool KeepOnConditionFailed
		{
			get
			{
				return m_KeepOnConditionFailed;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return m_IsCompleted;
			}
		}

		public bool IsSuccess
		{
			get
			{
				return m_IsSuccess;
			}
		}

		/// <summary>
		/// Stores the delegates and target states and clears IsCompleted; IsSuccess keeps its
		/// previous value.
		/// </summary>
		protected void Init(Func<Enum, bool> consumptionCondition, Action<Token> tokenAction, Enum successState = null, Enum failedState = null, bool keepOnConditionFailed = false)
		{
			m_ConsumptionCondition = consumptionCondition;
			m_TokenAction = tokenAction;

			m_SuccessState = successState;
			m_FailedState = failedState;
			m_KeepOnConditionFailed = keepOnConditionFailed;

			m_IsCompleted = false;
		}

		/// <summary>
		/// Clears the delegates, targets and flags, leaving the token with no condition or action.
		/// </summary>
		virtual public void Dispose()
		{
			m_ConsumptionCondition = null;
			m_TokenAction = null;

			m_SuccessState = null;
			m_FailedState = null;
			m_KeepOnConditionFailed = false;

			m_IsCompleted = false;
		}

		/// <summary>
		/// Records the outcome that TokenStateMachine.Update reads on its next call to pick the
		/// next state.
		/// </summary>
		public void ActionCompleted(bool success)
		{
			m_IsCompleted = true;
			m_IsSuccess = success;
		}
	}

	/// <summary>
	/// Concrete token that only forwards its constructor arguments to Init.
	/// </summary>
	public class SimpleToken : Token
	{
		public SimpleToken(Func<Enum, bool> consumptionCondition, Action<Token> tokenAction, Enum successState = null, Enum failedState = null, bool keepOnConditionFailed = false)
		{
			Init(consumptionCondition, tokenAction, successState, failedState, keepOnConditionFailed);
		}
	}
}
