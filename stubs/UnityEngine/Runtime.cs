// Stand-in for the game engine's core (UnityEngine): the object registry, script messages, Instantiate's
// copy, destruction, coroutines, scene loading and the frame loop. Internal; EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Engine components that advance with the frame (audio, particles, animator).
	internal interface IFrameTicker
	{
		void Tick();
	}

	internal static class Runtime
	{
		private static long serialCounter;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		// ScriptableObjects made by CreateInstance; Reset destroys them with the rest.
		internal static List<Object> scriptables = new List<Object>();
		private static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static List<Routine> routines = new List<Routine>();
		private static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
		internal static List<string> sceneOrder = new List<string>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingLevel;
		internal static int frameCount;
		private static float fixedClock;

		// Before the engine runs (after Reset, until LoadScene or the first Step) and while a scene
		// builder runs, Awake/OnEnable wait; then every object wakes at once, as after a scene load.
		internal static bool running;
		internal static int building;

		private sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
			public int startFrame;
		}

		internal static long NextSerial()
		{
			return ++serialCounter;
		}

		internal static bool Deferred { get { return !running || building > 0; } }

		internal static void Clear()
		{
			running = false;
			pendingLevel = null;
			// A few passes, for objects made by OnDestroy handlers; what is left is simply marked.
			for(int pass = 0; pass < 3; pass++)
			{
				foreach(GameObject go in LiveObjects())
				{
					if(ReferenceEquals(go.transform.parent, null))
					{
						DestroyNow(go);
					}
				}
			}
			foreach(GameObject go in objects)
			{
				go.destroyed = true;
			}
			foreach(Component c in components)
			{
				c.destroyed = true;
			}
			foreach(Object o in scriptables)
			{
				o.destroyed = true;
			}
			scriptables.Clear();
			objects.Clear();
			components.Clear();
			pendingDestroys.Clear();
			routines.Clear();
			sceneOrder.Clear();
			scenes.Clear();
			pendingLevel = null;
			frameCount = 0;
			fixedClock = 0f;
			running = false;
			building = 0;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach(GameObject go in objects.ToArray())
			{
				if(!go.destroyed)
				{
					yield return go;
				}
			}
		}

		internal static void Attach(GameObject go, Component c, bool wake)
		{
			c.owner = go;
			go.components.Add(c);
			components.Add(c);
			if(wake && !Deferred)
			{
				RefreshComponent(c);
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if(type == typeof(Transform))
			{
				return go.transform;
			}
			// Only the first type named by each RequireComponent is added here. Unity's attribute
			// can name up to three types and adds every one that is missing.
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if(req.m_Type0 != null && go.GetComponent(req.m_Type0) == null)
				{
					AddComponent(go, req.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c, true);
			return c;
		}

		// Runs Awake once the object is active, then OnEnable / OnDisable as enabled-and-active changes.
		internal static void RefreshComponent(Component c)
		{
			if(c.destroyed || c.dying || Deferred)
			{
				return;
			}
			if(!c.awoken && c.owner.activeInHierarchy)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if(c.destroyed || c.dying)
			{
				return;
			}
			bool on = c.owner.activeInHierarchy && c.IsOn && c.awoken;
			if(on && !c.onEnableCalled)
			{
				c.onEnableCalled = true;
				Call(c, "OnEnable");
			}
			else if(!on && c.onEnableCalled)
			{
				c.onEnableCalled = false;
				Call(c, "OnDisable");
			}
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			if(Deferred)
			{
				return;
			}
			foreach(Component c in go.components.ToArray())
			{
				RefreshComponent(c);
			}
			foreach(Transform child in go.transform.childList.ToArray())
			{
				RefreshHierarchy(child.gameObject);
			}
		}

		internal static void WakeAll()
		{
			foreach(GameObject go in LiveObjects())
			{
				if(ReferenceEquals(go.transform.parent, null))
				{
					RefreshHierarchy(go);
				}
			}
		}

		internal static void StartRunning()
		{
			if(!running)
			{
				running = true;
				WakeAll();
			}
		}

		// ---- messages ----

		private static MethodInfo[] Methods(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if(methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for(Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}

		// Calls a parameterless script message such as Awake or Update, if the script has one.
		internal static void Call(Object target, string name)
		{
			foreach(MethodInfo m in Methods(target.GetType(), name))
			{
				if(m.GetParameters().Length == 0)
				{
					Run(target, m, null);
					return;
				}
			}
		}

		private static void Run(Object target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			// Any message whose method returns IEnumerator starts a coroutine here, including
			// Awake, Update and FixedUpdate. Unity runs only messages such as Start this way and
			// reports an error for an Update written as a coroutine.
			if(routine != null && target is MonoBehaviour)
			{
				StartRoutine((MonoBehaviour)target, routine);
			}
		}

		// Every component of an active object receives it; a method with one parameter takes the
		// value (or its default when none is sent), a parameterless one is called without it.
		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if(!go.destroyed && go.activeInHierarchy)
			{
				foreach(Component c in go.components.ToArray())
				{
					if(c.destroyed)
					{
						continue;
					}
					MethodInfo withArg = null, without = null;
					foreach(MethodInfo m in Methods(c.GetType(), name))
					{
						ParameterInfo[] ps = m.GetParameters();
						if(ps.Length == 0)
						{
							if(without == null)
							{
								without = m;
							}
						}
						else if(withArg == null && (value == null ? !ps[0].ParameterType.IsValueType || !hasValue : ps[0].ParameterType.IsInstanceOfType(value)))
						{
							withArg = m;
						}
					}
					if(withArg != null && (hasValue || without == null))
					{
						ParameterInfo p = withArg.GetParameters()[0];
						object arg = value;
						if(!hasValue)
						{
							arg = p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
						}
						received = true;
						Run(c, withArg, new object[] { arg });
					}
					else if(without != null)
					{
						received = true;
						Run(c, without, null);
					}
				}
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		// ---- coroutines (started by a message that returns IEnumerator) ----

		private static void StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine();
			r.owner = owner;
			r.body = body;
			r.startFrame = frameCount;
			Advance(r);
		}

		private static void Advance(Routine r)
		{
			bool more;
			try
			{
				more = r.body.MoveNext();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			routines.Remove(r);
			if(!more)
			{
				return;
			}
			// Only WaitForSeconds delays a routine. Any other yielded value resumes it after the
			// next frame's Update, including a nested coroutine, WaitForEndOfFrame or
			// WaitForFixedUpdate. Unity, by contrast, waits for a yielded coroutine to finish, and
			// resumes the other two at the end of the frame or after FixedUpdate.
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.resumeAt = wait != null ? Time.time + wait.seconds : float.NegativeInfinity;
			r.startFrame = frameCount;
			routines.Add(r);
		}

		private static void RunRoutines()
		{
			foreach(Routine r in routines.ToArray())
			{
				if(r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					routines.Remove(r);
				}
				else if(r.startFrame < frameCount && Time.time >= r.resumeAt)
				{
					Advance(r);
				}
			}
		}

		// ---- lookup ----

		internal static IEnumerable<Object> FindActive(Type type)
		{
			if(typeof(GameObject).IsAssignableFrom(type))
			{
				foreach(GameObject go in LiveObjects())
				{
					if(go.activeInHierarchy)
					{
						yield return go;
					}
				}
			}
			else
			{
				foreach(Component c in components.ToArray())
				{
					if(!c.destroyed && type.IsInstanceOfType(c) && c.owner.activeInHierarchy)
					{
						yield return c;
					}
				}
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if(Object.IsNull(obj))
			{
				return;
			}
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		internal static void DestroyNow(Object obj)
		{
			if(Object.IsNull(obj) || obj.dying)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if(go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach(GameObject g in tree)
				{
					g.dying = true;
				}
				foreach(GameObject g in tree)
				{
					foreach(Component c in g.components.ToArray())
					{
						c.dying = true;
						EndComponent(c);
					}
				}
				foreach(GameObject g in tree)
				{
					foreach(Component c in g.components)
					{
						c.destroyed = true;
					}
					g.destroyed = true;
				}
				Transform parent = go.transform.parent;
				if(!ReferenceEquals(parent, null))
				{
					parent.childList.Remove(go.transform);
				}
			}
			else if(comp != null)
			{
				if(comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				comp.dying = true;
				EndComponent(comp);
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
			}
			else
			{
				obj.dying = true;
				Call(obj, "OnDestroy");
				obj.destroyed = true;
			}
		}

		private static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach(Transform child in go.transform.childList)
			{
				Collect(child.gameObject, tree);
			}
		}

		private static void EndComponent(Component c)
		{
			if(c.onEnableCalled)
			{
				c.onEnableCalled = false;
				Call(c, "OnDisable");
			}
			if(c.awoken)
			{
				Call(c, "OnDestroy");
			}
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if(Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if(source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if(source == null)
			{
				Object asset = original is Material ? new Material((Material)original) : (Object)NewInstance(original.GetType());
				map[original] = asset;
				if(!(original is Material))
				{
					CopyFields(original, asset, map, 0);
				}
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject copy = CloneTree(source, null, map);
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if(pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = place ? position : source.transform.position;
			copy.transform.localRotation = place ? rotation : source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			RefreshHierarchy(copy);
			return original is Component ? (Object)map[original] : copy;
		}

		private static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.activeFlag = source.activeFlag;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			if(parent != null)
			{
				go.transform.parentTransform = parent.transform;
				parent.transform.childList.Add(go.transform);
			}
			foreach(Component c in source.components)
			{
				if(c.destroyed || c is Transform)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(go, n, false);
				map[c] = n;
			}
			foreach(Transform child in source.transform.childList)
			{
				if(!child.destroyed)
				{
					CloneTree(child.gameObject, go, map);
				}
			}
			return go;
		}

		// The engine's serialization rule: public or [SerializeField], not static, readonly or [NonSerialized].
		private static bool IsSerialized(FieldInfo f)
		{
#pragma warning disable SYSLIB0050
			if(f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
#pragma warning restore SYSLIB0050
			{
				return false;
			}
			if(!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(f.FieldType, true);
		}

		private static bool IsSerializableType(Type t, bool allowCollection)
		{
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if(t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			}
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			}
			if(typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
			{
				return false;
			}
			if(t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for(Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(IsSerialized(f))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
					}
				}
			}
		}

		private static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if(v == null)
			{
				return null;
			}
			Object o = v as Object;
			if(!ReferenceEquals(o, null))
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if(t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine"))
			{
				return v;
			}
			Array array = v as Array;
			if(array != null)
			{
				Array a = Array.CreateInstance(t.GetElementType(), array.Length);
				for(int i = 0; i < array.Length; i++)
				{
					a.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				}
				return a;
			}
			IList list = v as IList;
			if(list != null)
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach(object item in list)
				{
					l.Add(CopyValue(item, map, depth));
				}
				return l;
			}
			if(depth > 7)
			{
				return null;
			}
			object inst = NewInstance(t);
			CopyFields(v, inst, map, depth + 1);
			return inst;
		}

		// With the field initialisers when there is a parameterless constructor.
		private static object NewInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch(MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// ---- frame loop ----

		internal static void Step()
		{
			StartRunning();
			frameCount++;
			Time.Advance();
			Input.BeginFrame();
			foreach(Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if(b != null && !b.started && !b.destroyed && b.isActiveAndEnabled && b.awoken)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			fixedClock += Time.deltaTime;
			while(fixedClock >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedClock -= Time.fixedDeltaTime;
				Phase("FixedUpdate");
			}
			Phase("Update");
			RunRoutines();
			foreach(Component c in components.ToArray())
			{
				IFrameTicker t = c as IFrameTicker;
				if(t != null && !c.destroyed && c.IsOn && c.owner.activeInHierarchy)
				{
					t.Tick();
				}
			}
			Phase("LateUpdate");
			EndOfFrame();
		}

		private static void Phase(string message)
		{
			foreach(Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if(b != null && b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					Call(b, message);
				}
			}
		}

		internal static void EndOfFrame()
		{
			float now = Time.time;
			List<Object> due = new List<Object>();
			pendingDestroys.RemoveAll(delegate(KeyValuePair<Object, float> p)
			{
				if(p.Value <= now)
				{
					due.Add(p.Key);
					return true;
				}
				return false;
			});
			foreach(Object o in due)
			{
				DestroyNow(o);
			}
			if(pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
			objects.RemoveAll(delegate(GameObject g) { return g.destroyed; });
			components.RemoveAll(delegate(Component c) { return c.destroyed; });
		}

		private static void LoadLevelNow(string level)
		{
			// The old objects are destroyed before the builder is looked up, so a name with no
			// registered builder still empties the scene and renames the loaded level. Unity
			// instead reports an error for a scene it cannot load and keeps the current one.
			foreach(GameObject go in LiveObjects())
			{
				if(!go.prefab && !go.keepOnLoad && ReferenceEquals(go.transform.parent, null))
				{
					DestroyNow(go);
				}
			}
			Application.loadedLevelName = level;
			Action build;
			if(scenes.TryGetValue(level, out build) && build != null)
			{
				building++;
				try
				{
					build();
				}
				finally
				{
					building--;
				}
			}
			running = true;
			WakeAll();
		}
	}
}
