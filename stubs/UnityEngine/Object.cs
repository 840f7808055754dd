// Stand-in of the Unity engine: the base of every engine object. A destroyed object compares equal
// to null, Destroy takes effect at the end of the frame, Instantiate clones a GameObject with its
// children and components (serialized fields copied, references inside the clone remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of the engine objects. Instance IDs count up from 1 in construction order, and a
	/// destroyed object is equal to null under ==, != and the bool conversion. Destroy hands the
	/// object to EngineHost as a pending destroy, due at Time.time plus the delay, while
	/// DestroyImmediate destroys it at once. Instantiate of a GameObject or a component first
	/// copies the hierarchy with new, empty components. It then copies their fields through a map
	/// from originals to copies, so references into the copied hierarchy point at the clone and all
	/// others stay shared. Only after placing the clone does it awake it.
	/// </summary>
	public class Object
	{
		static int nextInstanceID = 1;
		readonly int instanceID = nextInstanceID++;
		string objectName;
		internal bool isDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceID; }

		/// <summary>
		/// Gives the short type name, as in "Cube (GameObject)"; Unity prints the full one, "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return (name ?? "") + " (" + GetType().Name + ")"; }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return instanceID; }

		static bool IsNull(Object o) { return (object)o == null || o.isDestroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineHost.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (!go.active)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (!c.isDestroyed && type.IsInstanceOfType(c))
						found.Add(c);
			}
			// Typed as asked, so that `FindObjectsOfType(typeof(X)) as X[]` works as in Unity.
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, (GameObject g) => { g.transform.position = position; g.transform.rotation = rotation; });
		}

		// A GameObject, or a component's whole GameObject, is cloned with its hierarchy (the clone's
		// matching component is returned for a component); any other object is copied as it is.
		static Object Clone(Object original, Action<GameObject> place)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.isDestroyed = false;
				return copy;
			}
			GameObject clone = CloneGameObject(source, place);
			if (original is Component)
				return clone.components[source.components.IndexOf((Component)original)];
			return clone;
		}

		// Copies the hierarchy, then awakes the copy as the engine does for a new object.
		static GameObject CloneGameObject(GameObject original, Action<GameObject> place)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CopyHierarchy(original, null, map);
			clone.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			if (place != null)
				place(clone);
			EngineHost.Activate(clone, true);
			return clone;
		}

		static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, false);
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.layer = original.layer;
			copy.isStatic = original.isStatic;
			copy.activeSelf = original.activeSelf;
			Transform t = copy.transform;
			if (parent != null)
				t.SetParentLocal(parent);
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.isDestroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children)
				CopyHierarchy(child.gameObject, t, map);
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				bool engineType = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !IsSerialized(f))
						continue;
					if (engineType && (f.IsInitOnly || f.DeclaringType == typeof(MonoBehaviour)))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, engineType));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly)
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray)
				return IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Assembly == typeof(Object).Assembly || t.IsSerializable;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (shallow || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, false), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map, false));
				return copy;
			}
			if (value.GetType().Assembly == typeof(Object).Assembly && value.GetType().IsValueType)
				return value;
			object clone = Activator.CreateInstance(value.GetType(), true);
			foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (value.GetType().IsValueType || IsSerialized(f))
					f.SetValue(clone, CopyValue(f.GetValue(value), map, false));
			return clone;
		}
	}
}
