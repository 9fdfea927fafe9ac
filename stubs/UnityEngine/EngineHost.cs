// Stand-in for the Unity engine: the frame loop that the host drives; not Unity.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Host only: the game's code never calls this.
	public static class EngineHost
	{
		public static float frameTime = 1f / 60f;

		// Runs as many frames of frameTime as fit in the seconds (rounded up).
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
			for (int i = 0; i < frames; i++)
			{
				Engine.Frame();
			}
		}

		// Back to a clean engine: every object (assets too) destroyed, time, input, layers, ignored
		// layer pairs and scenes cleared, PlayerPrefs read again from its file when next used.
		public static void Reset()
		{
			Engine.ResetAll();
		}

		// An asset: never gets messages, is not found, survives scene loads; its children are assets
		// too. Instantiate of it makes live copies.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}
	}

	internal static partial class Engine
	{
		internal static double time;
		internal static double fixedTime;
		internal static int frameCount;
		internal static bool inFrame;
		internal static bool inFixed;

		// Fixed steps (FixedUpdate, physics) as time accrues, Start for new behaviours, Update,
		// coroutines, end-of-frame coroutines, pending destroys, a pending scene load;
		// then the frame's input is cleared.
		internal static void Frame()
		{
			inFrame = true;
			frameCount++;
			double end = time + EngineHost.frameTime;
			StartPass();
			while (fixedTime + Time.fixedDeltaTime <= end + 1e-7)
			{
				fixedTime += Time.fixedDeltaTime;
				time = fixedTime;
				inFixed = true;
				UpdatePass("FixedUpdate");
				PhysicsStep(Time.fixedDeltaTime);
				inFixed = false;
			}
			time = end;
			StartPass();
			UpdatePass("Update");
			RunCoroutines(false);
			RunCoroutines(true);
			FlushDestroys();
			for (int i = 0; i < 8 && SceneManager.pending != null; i++)
			{
				string scene = SceneManager.pending;
				SceneManager.pending = null;
				SceneManager.LoadNow(scene);
				FlushDestroys();
			}
			Input.EndFrame();
			inFrame = false;
		}

		internal static void ResetAll()
		{
			inFrame = false;
			inFixed = false;
			building = false;
			pendingDestroy.Clear();
			SceneManager.pending = null;
			for (int round = 0; round < 4 && objects.Count > 0; round++)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parent == null)
					{
						Object.DestroyImmediate(go);
					}
				}
			}
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			bodies.Clear();
			coroutines.Clear();
			contacts.Clear();
			pendingDestroy.Clear();
			time = 0;
			fixedTime = 0;
			frameCount = 0;
			Time.fixedDeltaTime = 0.02f;
			Screen.width = 1080;
			Screen.height = 1920;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Input.Clear();
			LayerMask.layers.Clear();
			Physics.ignored.Clear();
			SceneManager.builders.Clear();
			PlayerPrefs.Drop();
		}
	}
}
