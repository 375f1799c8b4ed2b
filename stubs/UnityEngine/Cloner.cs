// Stand-in for Unity's Instantiate: a deep copy of the hierarchy and its components, with every
// reference that points inside the copied hierarchy re-pointed to the copy, as Unity does.
// Script fields are copied as Unity serializes them (public ones, not dictionaries).
// A plain stand-in written for this project, not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly HashSet<string> engineOwned = new HashSet<string> { "owner", "destroyed", "awoken", "started", "parentTransform", "children", "components", "transformComponent" };

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? pose)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Anything other than a GameObject or Component comes back as the same object here,
			// whereas Unity returns a new copy of it.
			if (source == null) return original;
			bool wasLoading = World.loadingScene, wasAsset = World.buildingAsset;
			World.loadingScene = true; World.buildingAsset = false;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy;
			try
			{
				copy = CopyTree(source, map);
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
				copy.name = source.name + "(Clone)";
				if (parent != null) copy.transform.SetParent(parent, false);
				if (pose.HasValue) { copy.transform.position = pose.Value.position; copy.transform.rotation = pose.Value.rotation; }
				else if (parent != null && worldSpace) { copy.transform.position = source.transform.position; copy.transform.rotation = source.transform.rotation; }
			}
			finally { World.loadingScene = wasLoading; World.buildingAsset = wasAsset; }
			if (!wasLoading) World.WakeAll(World.Hierarchy(copy));
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			copy.tag = source.tag; copy.layer = source.layer; copy.isActive = source.isActive;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cc = CopyTree(child.owner, map);
				cc.transform.parentTransform = copy.transform;
				copy.transform.children.Add(cc.transform);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineOwned.Contains(f.Name) && t.Assembly == engine) continue;
					// Unlike Unity, private fields marked [SerializeField] are skipped here, and
					// public fields marked [NonSerialized] are copied.
					bool serialized = t.Assembly == engine || f.IsPublic && !f.IsInitOnly && !IsDictionary(f.FieldType);
					if (serialized) f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}
		static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>);

		static object Remap(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
					return na;
				case IList l when value.GetType().IsGenericType:
					IList nl = (IList)Activator.CreateInstance(value.GetType());
					foreach (object x in l) nl.Add(Remap(x, map));
					return nl;
				case IDictionary d: return Activator.CreateInstance(value.GetType(), d);
				// Other class instances are shared with the original here, whereas Unity gives the
				// copy its own instance of a [Serializable] class.
				default: return value;
			}
		}
	}
}
