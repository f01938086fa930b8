// Stand-in for the Unity engine's player loop: scenes, object lifecycle, coroutines, frames, fixed
// steps with 2D trigger overlaps, Instantiate and Destroy, and the camera's OnRenderImage. The host
// (the example or a test) registers the scene builders and drives the frames; it is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 60f;

		// Scene builders by name; a builder creates the scene's objects with new GameObject.
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static event Action afterUpdate;
		public static int frameCount { get; private set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static double realTime, time, levelTime;
		internal static string pendingScene, activeScene = "";
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<GameObject> toDestroy = new List<GameObject>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int building;
		static double fixedTime;

		// Ends the current scene and clears time, input and the readable logs.
		public static void Reset()
		{
			DestroyScene();
			frameCount = 0;
			realTime = time = levelTime = fixedTime = 0;
			pendingScene = null;
			activeScene = "";
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
			Input.Clear();
			Debug.log.Clear();
			Analytics.Analytics.events.Clear();
			AudioSource.played.Clear();
			Graphics.blits.Clear();
			Application.quitRequested = false;
			DG.Tweening.DOTween.KillAll();
		}

		public static void LoadScene(string _name)
		{
			pendingScene = _name;
			LoadPendingScene();
		}

		// Builds a prefab outside any scene and registers it with Resources under the name; it
		// outlives scene loads and runs no lifecycle of its own.
		public static void AddAsset(string _name, Func<GameObject> _build)
		{
			building++;
			try
			{
				GameObject asset = _build();
				RemoveFromScene(asset);
				Resources.assets[_name] = asset;
			}
			finally { building--; }
		}

		static void RemoveFromScene(GameObject _go)
		{
			_go.inScene = false;
			objects.Remove(_go);
			foreach (Transform child in _go.transform.children) RemoveFromScene(child.gameObject);
		}

		public static void Run(float _seconds)
		{
			for (int i = (int)Math.Round(_seconds / FrameTime); i > 0 && !Application.quitRequested; i--) Frame();
		}

		public static void Frame()
		{
			frameCount++;
			realTime += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			time += Time.deltaTime;
			levelTime += Time.deltaTime;
			RunStarts();
			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime - 1e-6)
			{
				fixedTime -= Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Live(true)) Call(b, "FixedUpdate");
				Physics();
				Resume(c => c.wait is WaitForFixedUpdate);
			}
			foreach (MonoBehaviour b in Live(true)) Call(b, "Update");
			Resume(c => c.wait == null ? c.frame < frameCount : c.wait is WaitForSeconds && time + 1e-5 >= c.resumeAt);
			afterUpdate?.Invoke();
			Render();
			Resume(c => c.wait is WaitForEndOfFrame);
			Input.EndFrame();
			foreach (GameObject go in toDestroy.ToList()) DestroyNow(go);
			toDestroy.Clear();
			if (pendingScene != null) LoadPendingScene();
		}

		static void RunStarts()
		{
			List<MonoBehaviour> waiting;
			while ((waiting = Live(false).Where(b => !b.started).ToList()).Count > 0)
			{
				foreach (MonoBehaviour b in waiting)
				{
					if (b.started || !b.isOn) continue;
					b.started = true;
					Call(b, "Start");
				}
			}
		}

		// Enabled behaviours on active objects, in creation order.
		static List<MonoBehaviour> Live(bool _startedOnly)
		{
			var live = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour b && b.isOn && (b.started || !_startedOnly)) live.Add(b);
			return live;
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			DestroyScene();
			activeScene = name;
			levelTime = 0;
			building++;
			try { scenes[name](); }
			catch (Exception e) { Report(e); }
			finally { building--; }
			foreach (GameObject go in objects.ToList())
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour b) Sync(b);
		}

		static void DestroyScene()
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent is null).ToList()) DestroyNow(go);
			objects.Clear();
			routines.Clear();
			toDestroy.Clear();
			touching.Clear();
		}

		internal static void Register(GameObject _go)
		{
			_go.inScene = true;
			objects.Add(_go);
		}

		// Awake, OnEnable and OnDisable follow the object's active state and the behaviour's enabled
		// flag; nothing runs while a scene is being built or for an asset.
		internal static void Refresh(GameObject _go)
		{
			if (building > 0 || !_go.inScene || _go.destroyed) return;
			foreach (Component c in _go.components.ToList())
				if (c is MonoBehaviour b) Sync(b);
			foreach (Transform child in _go.transform.children.ToList()) Refresh(child.gameObject);
		}

		internal static void Sync(MonoBehaviour _b)
		{
			GameObject go = _b.gameObject;
			if (building > 0 || go is null || !go.inScene || _b.destroyed || go.destroyed) return;
			if (go.activeInHierarchy && !_b.awoken)
			{
				_b.awoken = true;
				Call(_b, "Awake");
			}
			bool on = _b.awoken && go.activeInHierarchy && _b.enabled;
			if (on && !_b.isOn)
			{
				_b.isOn = true;
				Call(_b, "OnEnable");
			}
			else if (!on && _b.isOn)
			{
				_b.isOn = false;
				Call(_b, "OnDisable");
			}
			if (!go.activeInHierarchy) routines.RemoveAll(r => r.owner == _b);
		}

		internal static void Call(object _target, string _method, params object[] _args)
		{
			MethodInfo m = Method(_target, _method);
			if (m == null) return;
			try { m.Invoke(_target, _args.Length == 0 ? null : _args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		// The callback of that name on the target's type, looked up once per type.
		static MethodInfo Method(object _target, string _method)
		{
			Type type = _target.GetType();
			if (!methods.TryGetValue((type, _method), out MethodInfo m))
				methods[(type, _method)] = m = type.GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m;
		}

		// A throw inside a callback is printed and the frame goes on, as in the engine.
		public static void Report(Exception _e) => Debug.Print("Exception: " + _e);

		internal static Coroutine StartRoutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			var c = new Coroutine { routine = _routine, owner = _owner };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Resume(Func<Coroutine, bool> _ready)
		{
			foreach (Coroutine c in routines.ToList())
				if (routines.Contains(c) && _ready(c)) Step(c);
		}

		static void Step(Coroutine _c)
		{
			bool more = false;
			try { more = _c.routine.MoveNext(); }
			catch (Exception e) { Report(e); }
			if (!more)
			{
				routines.Remove(_c);
				return;
			}
			_c.wait = _c.routine.Current;
			_c.frame = frameCount;
			if (_c.wait is WaitForSeconds w) _c.resumeAt = time + w.seconds;
		}

		internal static void Destroy(Object _object)
		{
			if (_object is GameObject go) toDestroy.Add(go);
			else if (_object is Component c) c.destroyed = true;
		}

		static void DestroyNow(GameObject _go)
		{
			if (_go.destroyed) return;
			foreach (Transform child in _go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (Component c in _go.components.ToList())
			{
				if (c is MonoBehaviour b)
				{
					if (b.isOn)
					{
						b.isOn = false;
						Call(b, "OnDisable");
					}
					if (b.awoken) Call(b, "OnDestroy");
					routines.RemoveAll(r => r.owner == b);
				}
				c.destroyed = true;
			}
			_go.destroyed = true;
			_go.transform.SetParentRaw(null);
			objects.Remove(_go);
		}

		internal static T Find<T>() where T : Object
		{
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t && t) return t;
			return null;
		}

		internal static GameObject FindTag(string _tag) => objects.FirstOrDefault(go => go.activeInHierarchy && go.tag == _tag);

		// Clones the object with its children and components; references into the original
		// hierarchy (fields, arrays, lists) point at the clones.
		internal static T Clone<T>(T _original, Vector3? _position, Quaternion _rotation) where T : Object
		{
			GameObject source = _original as GameObject ?? (_original as Component).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			building++;
			try
			{
				copy = Copy(source, map, null);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				if (_position != null)
				{
					copy.transform.position = _position.Value;
					copy.transform.rotation = _rotation;
				}
			}
			finally { building--; }
			Refresh(copy);
			return (T)map[_original];
		}

		static GameObject Copy(GameObject _source, Dictionary<Object, Object> _map, Transform _parent)
		{
			var go = new GameObject(_source.name) { tag = _source.tag, active = _source.active };
			go.transform.SetParentRaw(_parent);
			_map[_source] = go;
			_map[_source.transform] = go.transform;
			foreach (Component c in _source.components)
				if (!(c is Transform)) _map[c] = go.Add(c.GetType());
			foreach (Transform child in _source.transform.children) Copy(child.gameObject, _map, go.transform);
			return go;
		}

		// Copies what the engine serializes: public or [SerializeField] fields of the game's types,
		// and every field of the stand-in's own components.
		static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
		{
			for (Type t = _from.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					if (t.Assembly != typeof(Object).Assembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(_to, Remap(f.GetValue(_from), _map));
				}
		}

		static object Remap(object _value, Dictionary<Object, Object> _map)
		{
			switch (_value)
			{
				case Object o:
					return _map.TryGetValue(o, out Object clone) ? clone : o;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), _map), i);
					return array;
				case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var list = (IList)Activator.CreateInstance(l.GetType());
					foreach (object item in l) list.Add(Remap(item, _map));
					return list;
				default:
					return _value;
			}
		}

		// Each fixed step, a pair of enabled colliders on active objects, one of them on a
		// Rigidbody2D, that starts to overlap sends OnTriggerEnter2D to both objects.
		static void Physics()
		{
			foreach (GameObject go in objects)
			{
				var body = go.GetComponent<Rigidbody2D>();
				if (body != null && go.activeInHierarchy && !body.isKinematic && body.velocity.sqrMagnitude > 0)
					body.position += body.velocity * Time.fixedDeltaTime;
			}
			List<BoxCollider2D> colliders = objects.Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
			List<Rigidbody2D> bodies = colliders.Select(Body).ToList();
			List<(Vector3 center, Vector3 half)> bounds = colliders.Select(Bounds).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					BoxCollider2D a = colliders[i], b = colliders[j];
					if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j]) || !Overlap(bounds[i], bounds[j])) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					Send(a, b);
					Send(b, a);
				}
			touching = now;
		}

		static void Send(Collider2D _to, Collider2D _other)
		{
			if (!_to) return;
			foreach (Component c in _to.gameObject.components.ToList())
				if (c is MonoBehaviour) Call(c, "OnTriggerEnter2D", _other);
		}

		static Rigidbody2D Body(Collider2D _c)
		{
			for (Transform t = _c.transform; !(t is null); t = t.parent)
			{
				var body = t.gameObject.GetComponent<Rigidbody2D>();
				if (!(body is null)) return body;
			}
			return null;
		}

		static bool Overlap((Vector3 center, Vector3 half) _a, (Vector3 center, Vector3 half) _b) =>
			Math.Abs(_a.center.x - _b.center.x) < _a.half.x + _b.half.x && Math.Abs(_a.center.y - _b.center.y) < _a.half.y + _b.half.y;

		static (Vector3 center, Vector3 half) Bounds(BoxCollider2D _c)
		{
			Vector3 scale = _c.transform.lossyScale;
			return (_c.transform.position, new Vector3(Math.Abs(_c.size.x * scale.x) / 2, Math.Abs(_c.size.y * scale.y) / 2));
		}

		// The main camera draws into a fresh image and sends OnRenderImage to its enabled behaviours
		// that have it, each passing its image on; the last one writes to the camera's target texture
		// (null: the screen).
		static void Render()
		{
			Graphics.blits.Clear();
			Camera camera = Camera.main;
			if (camera == null) return;
			List<MonoBehaviour> effects = camera.gameObject.components.OfType<MonoBehaviour>()
				.Where(b => b.isOn && b.started && Method(b, "OnRenderImage") != null).ToList();
			var source = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
			for (int i = 0; i < effects.Count; i++)
			{
				RenderTexture destination = i == effects.Count - 1 ? camera.targetTexture : new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
				Call(effects[i], "OnRenderImage", source, destination);
				source = destination;
			}
		}
	}
}
