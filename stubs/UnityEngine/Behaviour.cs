// Stand-in for the Unity engine: behaviours and the messages sent to them by name; not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				if (this is MonoBehaviour b)
				{
					Engine.Refresh(b);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool isOn;
		internal bool started;
		internal List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		// Stops this behaviour's coroutines whose iterator method has that name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.MethodName == methodName)
				{
					Engine.Stop(co);
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
			{
				Engine.Stop(routine);
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in routines.ToArray())
			{
				Engine.Stop(co);
			}
		}
	}

	// Messages and the enable/disable life of behaviours.
	internal static partial class Engine
	{
		internal static bool building;

		private sealed class Message
		{
			internal MethodInfo method;
			internal bool takesArg;
		}

		private static readonly Dictionary<(Type, string), Message> messages = new Dictionary<(Type, string), Message>();

		private static Message Lookup(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out Message msg))
			{
				return msg;
			}
			for (Type t = type; msg == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
					{
						msg = new Message { method = m, takesArg = m.GetParameters().Length == 1 };
						break;
					}
				}
			}
			messages[(type, name)] = msg;
			return msg;
		}

		// Calls the method of that name if the behaviour's class has one. An exception is logged, as
		// Unity does, and the caller goes on.
		internal static void Send(MonoBehaviour b, string name, object arg = null)
		{
			Message msg = Lookup(b.GetType(), name);
			if (msg == null)
			{
				return;
			}
			try
			{
				object result = msg.method.Invoke(b, msg.takesArg ? new object[] { arg } : null);
				if (result is IEnumerator routine)
				{
					StartCoroutine(b, routine);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		internal static void SendAll(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken && !b.destroyed)
				{
					Send(b, name, arg);
				}
			}
		}

		// One line: the exception, its message and the first frame of the game's code.
		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			string at = "";
			foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(e, true).GetFrames())
			{
				MethodBase m = frame.GetMethod();
				if (m != null && frame.GetFileName() != null)
				{
					at = " (at " + m.DeclaringType?.Name + "." + m.Name + " " + Path.GetFileName(frame.GetFileName()) + ":" + frame.GetFileLineNumber() + ")";
					break;
				}
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + at);
		}

		// Brings a behaviour in line with its state: Awake once its object is active, OnEnable when
		// enabled and active, OnDisable (and, for an inactive object, the end of its coroutines) when
		// not. While a scene is being built only the turning off happens; the rest waits for WakeAll.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed || b.dying)
			{
				return;
			}
			bool active = b.gameObject.IsActiveLive;
			if ((!active || !b.enabled) && b.isOn)
			{
				b.isOn = false;
				Send(b, "OnDisable");
			}
			if (!active)
			{
				StopAll(b);
				return;
			}
			if (building)
			{
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
				if (b.destroyed || b.dying || !b.gameObject.IsActiveLive)
				{
					return;
				}
			}
			if (b.enabled && !b.isOn)
			{
				b.isOn = true;
				Send(b, "OnEnable");
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b)
				{
					Refresh(b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				RefreshTree(child.gameObject);
			}
		}

		// After a scene build: Awake for every active behaviour not yet awake, then OnEnable.
		internal static void WakeAll()
		{
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
			{
				if (!b.awoken && !b.destroyed && b.gameObject.IsActiveLive)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
			}
			foreach (MonoBehaviour b in all)
			{
				if (b.awoken && b.enabled && !b.isOn && !b.destroyed && b.gameObject.IsActiveLive)
				{
					b.isOn = true;
					Send(b, "OnEnable");
				}
			}
		}

		private static void Disable(MonoBehaviour b)
		{
			if (b.isOn)
			{
				b.isOn = false;
				Send(b, "OnDisable");
			}
			StopAll(b);
		}

		internal static void StartPass()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.isOn && !b.started && !b.destroyed)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		internal static void UpdatePass(string name)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.isOn && b.started && !b.destroyed)
				{
					Send(b, name);
				}
			}
		}
	}
}
