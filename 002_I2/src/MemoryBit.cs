/*
 * A lootable memory bit. Init copies timing values from its MemoryBitData onto the lootable base,
 * tints and sizes its particles, and then spawns it. Looting adds the data's value to the earned
 * total before the base handling runs.
 */
using UnityEngine;
using System;


	public class MemoryBit : LootableObject 
	{
		#region Members

		public ParticleSystem m_MemoryBitToScale = null;
		public ParticleSystem[] m_ParticleSystems = null;
	
		
		private MemoryBitData m_MemoryBitData = null;

		#endregion
		
		#region Behaviour
		protected override void OnLooted( CharacterController aLootedBy )
		{
			LootManager.Instance.AddEarnedMemoryBits( m_MemoryBitData.m_Value );
			
			base.OnLooted( aLootedBy );
		}
		#endregion
		

		#region Public methods

		/// <summary>
		/// The data must be assigned first, because the next two calls read it.
		/// </summary>
		public void Init(MemoryBitData aMemoryBitData, Vector3 aPos){
			m_MemoryBitData = aMemoryBitData;
			SetLootableObject();
			SetMemoryBitVisual();
			SpawnAt(aPos);
		}

		private void SetMemoryBitVisual(){
			for(int i = 0; i < m_ParticleSystems.Length; i++){
					m_ParticleSystems[i].startColor = m_MemoryBitData.m_Color;
			}

			// All systems in the array get the colour, but only this one system is resized.
			m_MemoryBitToScale.startSize = m_MemoryBitData.m_Scale;
		}

		private void SetLootableObject(){
			m_BlinkTime = m_MemoryBitData.m_BlinkTime;
			m_LifeTime = m_MemoryBitData.m_LifeTime;
			m_TimeBeforeLootable = m_MemoryBitData.m_TimeBeforeLootable;
		}
		#endregion
	}

	[System.Serializable]
public class MemoryBitData {

	public string name;
	public Color m_Color;
	public float m_Scale;
	public int m_Value;
	[Range(0,1)]
	public float 	m_PercentageOfDrop;

	public float m_TimeBeforeLootable = 1.0f;
	public float m_LifeTime = 10.0f;
	public float m_BlinkTime = 2.0f;

	public MemoryBitData() {}
	

	/// <summary>
	/// Orders by m_Value, so values 5 and 10 give a negative result. Null counts as smaller, and
	/// any other type throws.
	/// </summary>
	public int CompareTo(object obj) {
		if (obj == null) return 1;
		
		MemoryBitData otherObject = obj as MemoryBitData;
		if (otherObject != null)
			return this.m_Value.CompareTo(otherObject.m_Value);
		else
			throw new ArgumentException("Object is not a MemoryBitData");
	}
}
