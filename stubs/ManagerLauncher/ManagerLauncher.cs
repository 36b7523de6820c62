// Stand-in for the maker's engine library (FrimaEngine): ManagerLauncher, which starts the [FrimaManager] managers and the [Implementation] classes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using FrimaTools;

namespace FrimaEngine
{
	public class ManagerLauncher : MonoSingleton<ManagerLauncher>
	{
		public static event Action OnManagersLaunched;

		// The [FrimaManager] classes this scene's launcher starts, by type name.
		public List<string> m_Managers = new List<string>();

		private static readonly Dictionary<Type, object> mImplementations = new Dictionary<Type, object>();

		public bool IsInit { get; private set; }

		// Called once by the host at start: creates the listed managers and the implementations, then raises OnManagersLaunched.
		public static void Launch()
		{
			ManagerLauncher lLauncher = Instance;
			if (lLauncher.IsInit) return;
			List<Type> lManagers = new List<Type>();
			foreach (Type lType in SafeTypes(typeof(ManagerLauncher).Assembly))
			{
				if (lType.IsAbstract) continue;
				if (lType.IsDefined(typeof(ImplementationAttribute), false))
				{
					object lImplementation = Activator.CreateInstance(lType);
					foreach (Type lInterface in lType.GetInterfaces()) mImplementations[lInterface] = lImplementation;
				}
				if (lType.IsDefined(typeof(FrimaManagerAttribute), false) && typeof(Component).IsAssignableFrom(lType) && lLauncher.m_Managers.Contains(lType.Name)) lManagers.Add(lType);
			}
			foreach (Type lType in lManagers)
			{
				if (UnityEngine.Object.FindObjectOfType(lType) != null) continue;
				GameObject lGO = new GameObject(lType.Name);
				UnityEngine.Object.DontDestroyOnLoad(lGO);
				lGO.AddComponent(lType);
			}
			lLauncher.IsInit = true;
			if (OnManagersLaunched != null) OnManagersLaunched();
		}

		public static T GetImplementation<T>() where T : class
		{
			object lImplementation;
			return mImplementations.TryGetValue(typeof(T), out lImplementation) ? lImplementation as T : null;
		}

		private static Type[] SafeTypes(Assembly aAssembly)
		{
			try { return aAssembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}
	}
}
