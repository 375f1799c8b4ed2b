// Stand-in for Unity's object model: Object, Component, Behaviour, MonoBehaviour, GameObject,
// Transform and RectTransform. A plain stand-in written for this project, not Unity: it keeps the
// hierarchy, finds objects, clones them as Instantiate does and sends the lifecycle messages
// through the World (see World.cs), which the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;
		public virtual string name { get => objectName; set => objectName = value; }

		internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && Dead(this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static void Destroy(Object o) => Destroy(o, 0);
		public static void Destroy(Object o, float t) { if (!Dead(o)) World.DestroyLater(o, t); }
		public static void DestroyImmediate(Object o) { if (!Dead(o)) World.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			// A child, or a component on one, marks its whole root hierarchy as kept in this stub,
			// whereas Unity warns that DontDestroyOnLoad only works for root objects or components
			// on them.
			if (g != null) g.transform.root.gameObject.kept = true;
		}

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, (position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public string tag { get => owner.tag; set => owner.tag = value; }
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
		public T[] GetComponents<T>() => owner.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (owner != null && owner.activeInHierarchy && this is MonoBehaviour m && m.awoken) World.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => World.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => World.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);
		public bool IsInvoking(string methodName) => World.IsInvoking(this, methodName);
		public static void print(object message) => Debug.Log(message);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool isActive = true, kept, asset;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = World.buildingAsset;
			bool rect = components.Contains(typeof(RectTransform));
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.owner = this;
			this.components.Add(transformComponent);
			if (!asset) World.objects.Add(this);
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => transformComponent;
		public bool activeSelf => isActive;
		public bool activeInHierarchy => isActive && !destroyed && (transformComponent.parentTransform == null || transformComponent.parentTransform.owner.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (isActive == value) return;
			bool was = activeInHierarchy;
			isActive = value;
			if (was != activeInHierarchy) World.ActivationChanged(this, !was);
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(transformComponent, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.owner.activeInHierarchy && !t.owner.asset) return;
			found.AddRange(t.owner.GetComponents<T>());
			foreach (Transform c in t.children.ToArray()) Collect(c, includeInactive, found);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transformComponent; t != null; t = t.parentTransform)
			{
				T c = t.owner.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			// Any Component type is created as given here, a second Transform included, unlike
			// Unity, which refuses to add a Transform to a game object that already has one.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (!asset) World.Added(c);
			return c;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] path = name.TrimStart('/').Split('/');
				foreach (GameObject root in World.objects.ToArray())
				{
					if (root.destroyed || root.transform.parent != null || root.name != path[0]) continue;
					Transform t = root.transform;
					for (int i = 1; i < path.Length && t != null; i++) t = t.Find(path[i]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return World.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => World.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		/// <summary>
		/// Rotation is kept as one angle about z, so rotation, eulerAngles and their local forms
		/// drop any x and y part, unlike Unity, which keeps a full 3D rotation.
		/// </summary>
		internal float localAngle;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public Transform Find(string name)
		{
			if (name.Contains("/"))
			{
				Transform t = this;
				foreach (string part in name.Split('/')) { t = t?.Find(part); }
				return t;
			}
			return children.FirstOrDefault(c => c.owner.name == name && !c.owner.destroyed);
		}
		public Transform FindChild(string name) => Find(name);

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; float angle = worldAngle; Vector3 scale = lossyScale;
			bool was = owner.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; worldAngle = angle;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (was != owner.activeInHierarchy) World.ActivationChanged(owner, !was);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, whereas Unity also orders root objects
			// among the other roots of their scene.
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		internal float worldAngle
		{
			get => parentTransform == null ? localAngle : parentTransform.worldAngle + localAngle;
			set => localAngle = parentTransform == null ? value : value - parentTransform.worldAngle;
		}
		public Vector3 TransformPoint(Vector3 local) => parentTransformPoint(this, local);
		static Vector3 parentTransformPoint(Transform t, Vector3 local) => t.position + Quaternion.Euler(0, 0, t.worldAngle) * Vector3.Scale(t.lossyScale, local);
		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 v = Quaternion.Euler(0, 0, -worldAngle) * (world - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Vector3 position
		{
			get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
			set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}
		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion rotation { get => Quaternion.Euler(0, 0, worldAngle); set => worldAngle = value.eulerAngles.z; }
		public Quaternion localRotation { get => Quaternion.Euler(0, 0, localAngle); set => localAngle = value.eulerAngles.z; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => worldAngle = value.z; }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localAngle = value.z; }
		public void Rotate(Vector3 eulers) => localAngle += eulers.z;
		/// <summary>
		/// The x and y arguments are ignored in this stub, whereas Unity's Rotate turns the
		/// transform about all three axes.
		/// </summary>
		public void Rotate(float x, float y, float z) => localAngle += z;
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// This maps straight to localPosition and ignores anchors and pivot, whereas Unity
		/// measures anchoredPosition from the anchor reference point to the pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	}
}
