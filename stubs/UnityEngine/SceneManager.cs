// Stand-in for the Unity engine: scenes are builders that the host registers by name; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string pending;

		// Host only: the code that makes the scene's objects, as Unity would load them from its file.
		public static void Register(string name, Action build)
		{
			builders[name] = build;
		}

		// At the end of the frame when called inside one, at once otherwise.
		public static void LoadScene(string sceneName)
		{
			if (Engine.inFrame)
			{
				pending = sceneName;
			}
			else
			{
				LoadNow(sceneName);
			}
		}

		// The live objects go, the builder runs with Awake and
		// OnEnable held back, then every active behaviour gets Awake, then OnEnable.
		internal static void LoadNow(string sceneName)
		{
			if (!builders.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
				return;
			}
			Engine.KillTree(Engine.objects.FindAll(go => go.transform.parent == null && go.IsLive).ToArray());
			Engine.Sweep();
			Engine.building = true;
			try
			{
				build();
			}
			finally
			{
				Engine.building = false;
			}
			Engine.WakeAll();
		}
	}
}
