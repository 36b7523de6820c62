// Stand-in for the maker's engine library (FrimaEngine): cheat manager finding [CheatKeyCode] methods by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace FrimaEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CheatKeyCodeAttribute : Attribute
	{
		public readonly string m_Category;
		public readonly string m_Name;
		public readonly KeyCode m_KeyCode;
		public CheatKeyCodeAttribute(string aCategory, string aName, KeyCode aKeyCode) { m_Category = aCategory; m_Name = aName; m_KeyCode = aKeyCode; }
	}

	public interface IDisplayCheat
	{
		void SetContent(List<AbstractCheatManager.MethodCheat> aMethodes);
		void ShowContent();
		void HideContent();
	}

	public abstract class AbstractCheatManager : MonoBehaviour
	{
		public class MethodCheat
		{
			public CheatKeyCodeAttribute m_Attribute;
			public MethodInfo m_Method;
			public string Name { get { return m_Attribute.m_Category + "/" + m_Attribute.m_Name; } }
			public void Invoke() { m_Method.Invoke(null, null); }
		}

		private static AbstractCheatManager mInstance;
		public static AbstractCheatManager Instance
		{
			get { return mInstance != null ? mInstance : (mInstance = (AbstractCheatManager)FindObjectOfType(typeof(AbstractCheatManager))); }
			private set { mInstance = value; }
		}

		private List<MethodCheat> mCheats;

		protected abstract List<Assembly> Assemblies { get; }

		public List<MethodCheat> Cheats
		{
			get
			{
				if (mCheats == null)
				{
					mCheats = new List<MethodCheat>();
					Assembly lOwn = typeof(CheatKeyCodeAttribute).Assembly;
					foreach (Assembly lAssembly in Assemblies)
					{
						// Only an assembly that sees the attribute can hold a cheat (the host's own may not load their attributes).
						if (lAssembly != lOwn && !Array.Exists(lAssembly.GetReferencedAssemblies(), n => n.FullName == lOwn.FullName)) continue;
						Type[] lTypes;
						try { lTypes = lAssembly.GetTypes(); } catch (ReflectionTypeLoadException e) { lTypes = Array.FindAll(e.Types, t => t != null); }
						foreach (Type lType in lTypes)
							foreach (MethodInfo lMethod in lType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							{
								CheatKeyCodeAttribute lAttr = (CheatKeyCodeAttribute)Attribute.GetCustomAttribute(lMethod, typeof(CheatKeyCodeAttribute));
								if (lAttr != null && lMethod.GetParameters().Length == 0) mCheats.Add(new MethodCheat { m_Attribute = lAttr, m_Method = lMethod });
							}
					}
				}
				return mCheats;
			}
		}

		protected virtual void Awake()
		{
			if (mInstance == null) mInstance = this;
		}

		protected virtual void OnDestroy()
		{
			if (mInstance == this) mInstance = null;
		}

		protected virtual void Update()
		{
			foreach (MethodCheat lCheat in Cheats)
				if (lCheat.m_Attribute.m_KeyCode != KeyCode.None && Input.GetKeyDown(lCheat.m_Attribute.m_KeyCode)) lCheat.Invoke();
		}

		// Gives the cheat list to the cheat display in the scene, if any.
		public void ShowCheats()
		{
			foreach (MonoBehaviour lBehaviour in FindObjectsOfType<MonoBehaviour>())
			{
				IDisplayCheat lDisplay = lBehaviour as IDisplayCheat;
				if (lDisplay == null) continue;
				lDisplay.SetContent(Cheats);
				lDisplay.ShowContent();
				return;
			}
			foreach (MethodCheat lCheat in Cheats) UnityEngine.Debug.Log("Cheat " + lCheat.Name + " [" + lCheat.m_Attribute.m_KeyCode + "]");
		}
	}
}
