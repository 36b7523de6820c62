/*
 * Drives one played effect instance: it places the object, can release it to its pool after a
 * duration, and can fade its materials' _Dissolve value in or out. It keeps the pool group name so
 * the release goes back to the right group.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class PlayingFX : UnityBehaviour{
	private string		mPoolGroupName		= string.Empty;
	/// <summary>
	/// Set in OnDestroy and checked by AutoKillAfterTime before it releases the object.
	/// </summary>
	private bool 		m_WasDestroy;

	private Coroutine m_FxWithMat;
	private Coroutine m_FadeAfterEffect;

	protected override void OnDestroy(){
		base.StopAllCoroutines();
		m_WasDestroy = true;
	}

	public void Play(Vector3 aPos, Vector3 aOrientation,float aDuration,string aPoolGroupName,float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		mPoolGroupName = aPoolGroupName;
		// Deactivated while moved, so components that start on activation begin at the new
		// position and orientation.
		base.gameObject.SetActive(false);

		base.transform.position = aPos;
		base.transform.LookAt(aPos+aOrientation,Vector3.up);

		
		base.gameObject.SetActive(true);

		Renderer _Redndrer = base.gameObject.GetComponentInChildren<Renderer>();

		// A duration of 0 or less means no automatic release; the object stays out until AddToPool
		// is called.
		if(aDuration > 0){
			StartCoroutine(AutoKillAfterTime(aDuration));
		}

		if(aSlowSpawnIn){
			m_FxWithMat = StartCoroutine(SpawnFXWithMat(_Redndrer));
		}


		// The fade runs only if it starts within the lifetime. For example, duration 3 with fade 2
		// starts the fade 2 s in, while the default duration of 0 runs no fade.
		if(aFadeEffectStartTime > 0 && aFadeEffectStartTime <= aDuration){
			m_FadeAfterEffect = StartCoroutine(FadeEffectAfterTime(aFadeEffectStartTime, _Redndrer));
		}
	}

	/// <summary>
	/// Stop the FX.
	/// </summary>
	public void Stop(){

		if(m_FxWithMat != null){
			StopCoroutine(m_FxWithMat);
		}

		if(m_FadeAfterEffect != null){
			StopCoroutine(m_FadeAfterEffect);
		}

		MonoSingleton<FXManager>.Instance.StopParticleEmitters(base.gameObject);
	}

	public void AddToPool(){
		StopAllCoroutines();
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, mPoolGroupName);
	}
	
	private IEnumerator AutoKillAfterTime(float aDuration){
		yield return new WaitForSeconds(aDuration);

		if(!m_WasDestroy){
			MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, mPoolGroupName);
		}
	}

	private IEnumerator FadeEffectAfterTime(float aDuration, Renderer aRenderer)
	{
		yield return new WaitForSeconds(aDuration);

		if (aRenderer == null)
		{
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject);
		}
		else
		{
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject);


			var _Dissolve = 1f;

			// _Dissolve falls from 1 to below -1 by frame time, which takes about two seconds;
			// materials gives this renderer's own copies.
			while (_Dissolve > -1)
			{
				_Dissolve -= Time.deltaTime;

				var _Mats = aRenderer.materials;

				foreach (var _Mat in _Mats)
				{
					_Mat.SetFloat("_Dissolve", _Dissolve);
				}


				yield return null;
			}
		}
	}

	/// <summary>
	/// Reverse of the fade: _Dissolve rises from -1 to 1 over about two seconds. With no renderer
	/// the coroutine ends at once.
	/// </summary>
	private IEnumerator SpawnFXWithMat(Renderer aRenderer){
		if(aRenderer != null){
			var _Dissolve = -1f;
			
			while(_Dissolve < 1)
			{
				_Dissolve += Time.deltaTime;
				
				var _Mats = aRenderer.materials;
				
				foreach(var _Mat in _Mats)
				{
					_Mat.SetFloat("_Dissolve", _Dissolve);
				}
				
				
				yield return null;
			}
		}
	}
}
