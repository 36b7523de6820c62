/*
 * Manages pooled visual effects in named pool groups, which Init fetches from PoolManager. Callers
 * register prefabs in a group with an instance count, then load the group. The load reports back
 * through a callback, a returned Coroutine, or the map coroutine that waits on a flag its callback
 * sets. To show an effect, PlayFX takes an instance from a group, attaches a fresh PlayingFX and
 * plays it. AddToPool strips that component and returns the object to its group, and the remaining
 * helpers act on each ParticleSystem on an effect and its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

[FrimaManager]
public class FXManager : MonoSingleton<FXManager>{
	/// <summary>
	/// Group names passed to PoolManager.GetPoolGroup; the same string must be used to take an
	/// instance and to release it.
	/// </summary>
	public const string GENERIC_POOL_GROUP_NAME				= "Generic";
	public const string MAP_POOL_GROUP_NAME 				= "Map";
	public const string UI_SPECIFIC_POOL_GROUP_NAME			= "UISpecific";
	public const string COMBAT_GENERIC_POOL_GROUP_NAME 		= "CombatGeneric";
	public const string COMBAT_SPECIFIC_POOL_GROUP_NAME 	= "CombatSpecific";
	public const string POWER_POOL_GROUP_NAME 				= "Power";
	/// <summary>
	/// Aliases that resolve to the same strings as the group names above, so either name reaches
	/// the same group.
	/// </summary>
	public const string POOL_NAME_POWER 					= POWER_POOL_GROUP_NAME;
	public const string COMBAT_SPECIFIC 					= COMBAT_SPECIFIC_POOL_GROUP_NAME;

	private PoolManager mPMInstance;

	private PoolGroup 		m_GenericPoolGroup;

	private PoolGroup 		mMapPoolGroup;
	private IPoolOption 	mMapPoolOption;
	/// <summary>
	/// Set by OnMapFXLoaded and polled by PrePoolMapFX; only RemoveMapFXPools clears it.
	/// </summary>
	private bool			m_OnMapPoolLoaded;

	private PoolGroup 		m_UISpecificPoolGroup;
	
	private PoolGroup 		mCombatGenericPoolGroup;
	private IPoolOption 	mCombatGenericPoolOption;

	private PoolGroup 		mCombatSpecificPoolGroup;
	private IPoolOption 	mCombatSpecificPoolOption;

	private PoolGroup 		mPowerPoolGroup;
	private IPoolOption 	mPowerPoolOption;

	/// <summary>
	/// Caches each group and builds the option objects passed to AddPool. Every other member reads
	/// these fields, so they stay null until Init has run. The generic and UI groups get no option
	/// of their own here.
	/// </summary>
	protected override void Init (){
		mPMInstance = PoolManager.Instance;

		m_GenericPoolGroup = mPMInstance.GetPoolGroup(GENERIC_POOL_GROUP_NAME);

		mMapPoolGroup = mPMInstance.GetPoolGroup(MAP_POOL_GROUP_NAME);
		mMapPoolOption = new BasicPoolOption(typeof(BasicPool), true, 30, null);

		m_UISpecificPoolGroup = mPMInstance.GetPoolGroup(UI_SPECIFIC_POOL_GROUP_NAME);

		mCombatGenericPoolGroup = mPMInstance.GetPoolGroup(COMBAT_GENERIC_POOL_GROUP_NAME);
		mCombatGenericPoolOption = new BasicPoolOption(typeof(BasicPool), true, 10, null);

		mCombatSpecificPoolGroup = mPMInstance.GetPoolGroup(COMBAT_SPECIFIC_POOL_GROUP_NAME);
		mCombatSpecificPoolOption = new BasicPoolOption(typeof(BasicPool), true, 10, null);

		mPowerPoolGroup = mPMInstance.GetPoolGroup(POWER_POOL_GROUP_NAME);
		mPowerPoolOption = new BasicPoolOption(typeof(BasicPool), true, 10, null);
	}

	/// <summary>
	/// Looks the group up by name on each call instead of using the cached fields, so any group
	/// name PoolManager knows can be checked.
	/// </summary>
	public bool PoolIsLoaded(string aPoolGroupName){
		return mPMInstance.GetPoolGroup(aPoolGroupName).IsLoaded;
	}

	#region Pools

	#region FX Generic 
	public void PrePoolGenericFX(){
		m_GenericPoolGroup.AddPool(FXToRDataMapper.Value[EFX.UI_CLICK],	3, mCombatSpecificPoolOption);
		m_GenericPoolGroup.Load(null);
	}
	#endregion
	
	#region Map FX
	/// <summary>
	/// Registers the world-map effects with their instance counts, starts the load, then yields
	/// once per frame until OnMapFXLoaded sets the flag. A caller yielding on this coroutine
	/// therefore resumes only after the load callback has fired. If the flag is still true from an
	/// earlier load with no RemoveMapFXPools in between, the loop exits at once.
	/// </summary>
	public IEnumerator PrePoolMapFX(){
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.NEXT_BATTLE_ARROW],	1, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.FORTREX_DUST],	4, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.FORTREX_WATER],	4, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.FORTREX_GRASS],	4, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.WORLD_MAP_FLOOR_MARKER],	1, mMapPoolOption);
		
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_GO_CLAY],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_GO_LANCE],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_GO_MACY],	1, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_UNLOCK_CLAY],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_UNLOCK_LANCE],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_UNLOCK_MACY],	1, mMapPoolOption);
		
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_HOLOGRAM_CLAY],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_HOLOGRAM_LANCE],	1, mMapPoolOption);
		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_HOLOGRAM_MACY],	1, mMapPoolOption);

		mMapPoolGroup.AddPool(FXToRDataMapper.Value[EFX.ZONE_GATE_TRANSFORM],	3, mMapPoolOption);


		mMapPoolGroup.Load(OnMapFXLoaded);

		while(!m_OnMapPoolLoaded)
			yield return null;
	}

	void OnMapFXLoaded ( PoolGroup aPoolGroup ){
		m_OnMapPoolLoaded = true;
	}

	/// <summary>
	/// Clearing the flag first makes the next PrePoolMapFX wait for its own load callback.
	/// </summary>
	public void RemoveMapFXPools(){
		m_OnMapPoolLoaded = false;
		mMapPoolGroup.RemoveAllPools();
	}

	#endregion

	#region UI FX
	public void AddUISpecificPool(RData aRData, int aQuantity){
		m_UISpecificPoolGroup.AddPool(aRData, aQuantity, mCombatSpecificPoolOption);
	}

	/// <summary>
	/// The optional callback is passed straight to the group's Load.
	/// </summary>
	public void LoadUISPecificPools(Action<PoolGroup> aLoadedCallback = null){
		m_UISpecificPoolGroup.Load(aLoadedCallback);
	}

	public void RemoveUISpecificPools(){
		m_UISpecificPoolGroup.RemoveAllPools();
	}
	#endregion

	#region Combat Specific FX
	public void AddCombatSpecificPool(RData aRData, int aQuantity){
		mCombatSpecificPoolGroup.AddPool(aRData, aQuantity, mCombatSpecificPoolOption);
	}

	/// <summary>
	/// RetreiveAllInstances is called while the pool still exists, and only then is the pool
	/// removed.
	/// </summary>
	public void RemoveCombatSpecificPool(RData aPool){
		mCombatSpecificPoolGroup.RetreiveAllInstances(aPool);
		mCombatSpecificPoolGroup.RemovePool(aPool);
	}
	
	public void RemoveAllCombatSpecificPools(){
		mCombatSpecificPoolGroup.RemoveAllPools();
	}

	/// <summary>
	/// Returns the Coroutine from the group's Load so the caller can yield on it.
	/// </summary>
	public Coroutine LoadCombatSpecificPool(){
		return mCombatSpecificPoolGroup.Load();
	}
	#endregion

	#region Power FX
	public void AddPowerPool(RData aRData, int aQuantity){
		mPowerPoolGroup.AddPool(aRData, aQuantity, mPowerPoolOption);
	}

	public void RemoveAllPowerPools(){
		mPowerPoolGroup.RemoveAllPools();
	}

	public Coroutine LoadPowerPool(){
		return mPowerPoolGroup.Load();
	}
	#endregion

	#region Generic Combat FX
	/// <summary>
	/// Registers each generic combat effect with its instance count, then loads the group and
	/// returns the load Coroutine for the caller to yield on. The counts set how many instances are
	/// created per effect, e.g. 50 for MEMORY_BIT and 20 for each kind of floating text.
	/// </summary>
	public Coroutine LoadGenericCombatPool(){

		AddGenericCombatPool(EFX.BLIND_ICON, 1);
		AddGenericCombatPool(EFX.CONFUSED_ICON, 1);
		AddGenericCombatPool(EFX.MEMORY_BIT, 50);
		AddGenericCombatPool(EFX.POULET, 5);
		AddGenericCombatPool(EFX.LOOT_COLLECT, 5);
		AddGenericCombatPool(EFX.SPAWN_TELEGRAPH, 5);
		AddGenericCombatPool(EFX.SMOKE_POOF, 7);
		AddGenericCombatPool(EFX.UI_POWER_READY, 3);
		AddGenericCombatPool(EFX.ENEMY_DEATH, 3);
		AddGenericCombatPool(EFX.STUNNED_FX, 3);
		AddGenericCombatPool(EFX.ELITE_FX, 1);
		AddGenericCombatPool(EFX.CHICKEN_IDLE_FX, 5);
		AddGenericCombatPool(EFX.KNIGHT_HEAL, 5);
		AddGenericCombatPool(EFX.DAMAGE_TEXT, 20);
		AddGenericCombatPool(EFX.SHIELD_RAISED_IDLE, 1);
		AddGenericCombatPool(EFX.FLOATING_HEALTH_TEXT, 20);
		AddGenericCombatPool(EFX.FLOATING_TEXT_DAMAGE_TAKEN, 20);
		AddGenericCombatPool(EFX.FIRE_ENEMY_RECEIVE_HIT, 5);
		AddGenericCombatPool(EFX.POISON_STATE, 5);
		AddGenericCombatPool(EFX.DANGER_ZONE, 5);
		AddGenericCombatPool(EFX.SHOOTING_ZONE, 5);
		AddGenericCombatPool(EFX.CHEST, 1);
		AddGenericCombatPool(EFX.KNIGHT_SWITCH_OUT, 1);
		AddGenericCombatPool(EFX.IMMUNE_ICON, 1);
		AddGenericCombatPool(EFX.POWER_ACTIVATE_BEAM, 1);
		AddGenericCombatPool(EFX.FLOOR_MARKER, 1);
		AddGenericCombatPool(EFX.NEXT_BATTLE_ARROW, 1);

		return mCombatGenericPoolGroup.Load(null);
	}

	/// <summary>
	/// Maps the enum to its RData. An unmapped or empty entry is logged and skipped, so the
	/// remaining registrations in LoadGenericCombatPool still happen.
	/// </summary>
	void AddGenericCombatPool(EFX aEFX,int aNb){
		RData _RData = FXToRDataMapper.Value[aEFX];

		if(!RData.IsNullOrEmpty(_RData))
			mCombatGenericPoolGroup.AddPool(_RData, aNb, mCombatGenericPoolOption);
		else
			Debug.LogError("FXManager::AddGenericCombatPool null RData. : " + aEFX);
	}

	public void RemoveAllGenericCombatPools(){
		mCombatGenericPoolGroup.RemoveAllPools();
	}
	#endregion

	#endregion

	/// <summary>
	/// Adds to pool.
	/// </summary>
	/// <param name="aFX">A F.</param>
	public void AddToPool(PlayingFX aFX){
		AddToPool(aFX.gameObject, COMBAT_GENERIC_POOL_GROUP_NAME);
	}
	/// <summary>
	/// Stops the PlayingFX coroutines and destroys that component, so a pending auto-release or
	/// fade cannot run on a pooled object, then releases the object to the named group. The name
	/// must match the group the instance came from, which PlayingFX stores for this call. A null
	/// object is ignored.
	/// </summary>
	public void AddToPool(GameObject aGO,string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME){
		if(aGO != null){
			PlayingFX _PFX = aGO.GetComponent<PlayingFX>();

			if(_PFX != null){
				_PFX.StopAllCoroutines();
				Destroy(_PFX);
			}

			PoolGroup _Pool = mPMInstance.GetPoolGroup(aPoolGroupName);
			
			_Pool.ReleaseInstance(aGO);
		}
	}

	/// <summary>
	/// Stops the particle emitters attached to the FX.
	/// </summary>
	/// <param name="aFX">A F.</param>
	public void StopParticleEmitters(GameObject aFX){
		if(aFX != null){
			// GetComponentsInChildren also returns the object's own ParticleSystem, so the root
			// emitter is stopped too.
			ParticleSystem[] _Particles = aFX.GetComponentsInChildren<ParticleSystem>();

			for (int i = 0; i < _Particles.Length; i++) {
				_Particles[i].Stop();
			}
		}
	}

	/// <summary>
	/// Overwrites start lifetime on the root and every child emitter, and returns the previous
	/// values keyed by GameObject name for the restoring overload below. When emitters share a
	/// name, only the first value found is kept. Example: root Fire at 2 and child Sparks at 0.5,
	/// called with 1, returns {Fire: 2, Sparks: 0.5} and leaves both emitters at 1.
	/// </summary>
	public Dictionary<string, float> SetLifetimeParticleEmitters(GameObject aFX, float aLifetime){
		Dictionary<string, float> _LifeTimeList = new Dictionary<string, float>();

		if(aFX != null){

			ParticleSystem _Particle = aFX.GetComponent<ParticleSystem>();

			if(_Particle != null){
				_LifeTimeList.Add(_Particle.gameObject.name, _Particle.startLifetime);

				_Particle.startLifetime = aLifetime;
			}

			ParticleSystem[] _Particles = aFX.GetComponentsInChildren<ParticleSystem>();

			for (int i = 0; i < _Particles.Length; i++) {
				// The root comes back in this array with its lifetime already changed, so this
				// check keeps the original recorded above instead of the new value.
				if(!_LifeTimeList.ContainsKey(_Particles[i].gameObject.name))
					_LifeTimeList.Add(_Particles[i].gameObject.name, _Particles[i].startLifetime);

				_Particles[i].startLifetime = aLifetime;
			}
		}

		return _LifeTimeList;
	}
	
	/// <summary>
	/// Restores lifetimes saved by the overload above, matching emitters by GameObject name.
	/// Emitters whose name is absent keep their current lifetime. a_LifetimeList must be non-null
	/// whenever aFX is non-null.
	/// </summary>
	public void SetLifetimeParticleEmitters(GameObject aFX, Dictionary<string, float> a_LifetimeList){
		if(aFX != null){
			string		 _Name;
			ParticleSystem _Particle = aFX.GetComponent<ParticleSystem>();
			
			_Name = _Particle != null ? _Particle.gameObject.name : string.Empty;
			
			if(_Particle != null && a_LifetimeList.ContainsKey(_Name)){
				
				_Particle.startLifetime = a_LifetimeList[_Name];
			}
			
			ParticleSystem[] _Particles = aFX.GetComponentsInChildren<ParticleSystem>();
			
			for (int i = 0; i < _Particles.Length; i++) {
				_Name = _Particles[i].gameObject.name;

				if(a_LifetimeList.ContainsKey(_Name)){
					_Particles[i].startLifetime = a_LifetimeList[_Name];
				}
			}
		}
	}

	/// <summary>
	/// Sets the time particle emitters.
	/// </summary>
	/// <param name="aFX">A F.</param>
	/// <param name="aTime">A time.</param>
	public void SetTimeParticleEmitters(GameObject aFX, float aTime){
		if(aFX != null){
			ParticleSystem _Particle = aFX.GetComponent<ParticleSystem>();
			
			if(_Particle != null){
				_Particle.Simulate(aTime);
				_Particle.Play();
			}
			
			ParticleSystem[] _Particles = aFX.GetComponentsInChildren<ParticleSystem>();
			
			for (int i = 0; i < _Particles.Length; i++) {
				_Particles[i].Simulate(aTime);
				_Particles[i].Play();
			}
		}
	}

	/// <summary>
	/// Scales the particles fX.
	/// </summary>
	/// <param name="aFX">A F.</param>
	/// <param name="aSize">A size.</param>
	public void ScaleParticlesFX(GameObject aFX, float aSize){
		// Multiplies start size instead of setting it, so repeated calls compound: scaling by 2
		// twice turns a start size of 1 into 4. aFX must be non-null, as it is used without a
		// check.
		ParticleSystem _Particle = aFX.GetComponent<ParticleSystem>();
		
		if(_Particle != null){
			_Particle.startSize *= aSize;
		}
		
		ParticleSystem[] _Particles = aFX.GetComponentsInChildren<ParticleSystem>();
		
		for (int i = 0; i < _Particles.Length; i++) {
			// Skips the root, which GetComponentsInChildren also returns, so the root is scaled
			// only once.
			if(_Particles[i] != _Particle)
				_Particles[i].startSize *= aSize;
		}
	}

	/// <summary>
	/// Returns whatever the group's GetInstance gives for this RData.
	/// </summary>
	public GameObject GetFromPool(RData aRData,string aPoolGroupName =COMBAT_GENERIC_POOL_GROUP_NAME){
		PoolGroup 	_PoolGroup 	= mPMInstance.GetPoolGroup(aPoolGroupName);
		GameObject _Instance 	= _PoolGroup.GetInstance(aRData);
		return _Instance;
	}

	/// <summary>
	/// The EFX overloads resolve the effect through FXToRDataMapper, and all four overloads funnel
	/// into PlayFXByRData. Overloads without a position play at the world origin, and a duration of
	/// 0 means no automatic release.
	/// </summary>
	public PlayingFX PlayFX(EFX aFX, float aDuration, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		return PlayFXByRData(FXToRDataMapper.Value[aFX], Vector3.zero, Vector3.zero, aDuration,aPoolGroupName, aFadeEffectStartTime, aSlowSpawnIn);
	}
	public PlayingFX PlayFX(EFX aFX, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		return PlayFXByRData(FXToRDataMapper.Value[aFX], aPos, aOrientation, aDuration,aPoolGroupName, aFadeEffectStartTime, aSlowSpawnIn);
	}
	public PlayingFX PlayFX(RData aRData, float aDuration = 0, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		return PlayFXByRData(aRData, Vector3.zero, Vector3.zero, aDuration,aPoolGroupName, aFadeEffectStartTime, aSlowSpawnIn);
	}
	public PlayingFX PlayFX(RData aRData, Vector3 aPos, Vector3 aOrientation = default(Vector3), float aDuration = 0, string aPoolGroupName = COMBAT_GENERIC_POOL_GROUP_NAME, float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		return PlayFXByRData(aRData, aPos, aOrientation, aDuration,aPoolGroupName, aFadeEffectStartTime, aSlowSpawnIn);
	}

	/// <summary>
	/// Adds a new PlayingFX to the instance on each play; AddToPool destroys it on release, so the
	/// next play attaches a fresh one. Returns null when the group gives no instance.
	/// </summary>
	private PlayingFX PlayFXByRData(RData aRData, Vector3 aPos, Vector3 aOrientation,float aDuration, string aPoolGroupName, float aFadeEffectStartTime = -1, bool aSlowSpawnIn = false){
		GameObject _GO = GetFromPool(aRData, aPoolGroupName);

		if(_GO != null){
			PlayingFX _PFX = _GO.AddComponent<PlayingFX>();
			
			_PFX.Play(aPos,aOrientation,aDuration,aPoolGroupName, aFadeEffectStartTime, aSlowSpawnIn);

			return _PFX;
		}
		return null;
	}
}
