// Stand-in of the Unity engine API for running the game off-engine: objects, components and the coroutine scheduler.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; } = "";
		internal bool destroyed;

		// Destroyed at once (Unity waits for the end of the frame; nothing here depends on that).
		public static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			obj.destroyed = true;
			if (obj is GameObject go) {
				GameObject.all.Remove(go);
				foreach (Component c in go.components) c.destroyed = true;
			} else if (obj is Component c && c.gameObject != null) {
				c.gameObject.components.Remove(c);
			}
		}

		// A copy of a model is a new object of the same name with the model's renderers (models carry no
		// other data here).
		public static Object Instantiate(Object original)
		{
			if (!(original is GameObject go)) return original;
			GameObject copy = new GameObject(go.name);
			foreach (Component c in go.components) if (c is MeshRenderer) copy.AddComponent<MeshRenderer>();
			return copy;
		}

		// As in Unity, a destroyed object compares equal to null and converts to false.
		static bool IsNull(Object o) { return o is null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return gameObject.camera; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		// Runs the coroutine up to its first yield at once, as Unity does; RunCoroutines resumes it.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = this };
			if (routine.MoveNext()) running.Add(c);
			return c;
		}

		// Called by the player once a frame: every live coroutine moves on by one step, except one
		// waiting on a WWW that is not done. "yield return 0" or null waits one frame.
		public static void RunCoroutines()
		{
			foreach (Coroutine c in running.ToArray()) {
				if (c.owner == null) { running.Remove(c); continue; }
				if (c.routine.Current is WWW www && !www.isDone) continue;
				if (!c.routine.MoveNext()) running.Remove(c);
			}
		}
	}

	public class GameObject : Object
	{
		// Every live GameObject, in creation order (the player reads it to find meshes to print).
		public static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool active { get; set; } = true;
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			all.Add(this);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in all) if (go.active && go.name == name) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) if (c is T t) return t;
			return null;
		}

		public Component GetComponent(System.Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// There is no hierarchy here, so the object's own components are its "children's" components.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public void SetActive(bool value) { active = value; }
		public void SetActiveRecursively(bool state) { active = state; }

		public Camera camera { get { return GetComponent<Camera>(); } }
		// Created on demand, so calls on a model without animations do not throw.
		public Animation animation { get { return GetComponent<Animation>() ?? AddComponent<Animation>(); } }
	}

	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		Vector3? upSet;
		public Vector3 up { get { return upSet ?? rotation * new Vector3(0, 1, 0); } set { upSet = value; } }

		public void Rotate(Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public Transform parent { get; private set; }
		public void SetParent(Transform p, bool worldPositionStays) { parent = p; }

		// Where the transform looks is not kept: nothing here renders from it.
		public void LookAt(Vector3 worldPosition) { }
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
	}

	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }
	public enum QueueMode { CompleteOthers, PlayNow }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public int layer { get; set; }
		public float length { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	// No motion is ever played: IsPlaying is always false, and each named state keeps what it is given.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; } = new AnimationClip();
		public AnimationCullingType cullingType { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get {
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool Play(string animation) { return true; }
		public void Stop(string name) { }
		public bool IsPlaying(string name) { return false; }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return this[animation]; }
		public void Blend(string animation, float targetWeight, float fadeLength) { }
		public void CrossFade(string animation, float fadeLength) { }
		public void Rewind(string name) { this[name].time = 0; }
	}

	public class AudioClip : Object
	{
	}

	// Silent.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Stop() { }
	}
}
