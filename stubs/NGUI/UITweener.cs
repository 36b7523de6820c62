// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenColor): a tween advances over `duration` with the player loop, then ends
// (Once: it disables itself; Loop and PingPong go on).
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	private float mFactor;
	private float mDirection = 1f;
	private float mStartTime;
	private bool mStarted;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}


	protected virtual void Start()
	{
		Update();
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
			delta = 0f;
		}
		if (time < mStartTime)
			return;
		mFactor += (duration > 0f ? delta / duration : 1000f) * mDirection;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor - Mathf.Floor(-mFactor);
				mDirection = -mDirection;
			}
		}
		// Finishing notifies no one: this stub has no onFinished delegates, unlike NGUI's tweens.
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
		}
		else
			Sample(mFactor, false);
	}

	/// <summary>
	/// The factor goes to OnUpdate unshaped: this stub has no easing method or animation curve,
	/// unlike NGUI's tweens.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Colors a uGUI Graphic; NGUI's TweenColor colors NGUI widgets, lights or materials instead.
	/// </summary>
	public Color value
	{
		get
		{
			Graphic graphic = GetComponent<Graphic>();
			return graphic != null ? graphic.color : from;
		}
		set
		{
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null)
				graphic.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}
