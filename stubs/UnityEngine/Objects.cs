// Stand-in for the Unity engine (not the engine itself): objects, the scene graph, components and the
// messages the engine sends to behaviours. Enough for the game's scripts to run; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type hType) { m_Type0 = hType; }
	}

	public class Object
	{
		string m_sName = "";
		internal bool m_bDestroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return m_sName; } set { m_sName = value; } }

		static bool IsNull(Object o) { return o is null || o.m_bDestroyed; }
		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b) { bool bNullA = IsNull(a), bNullB = IsNull(b); return bNullA || bNullB ? bNullA && bNullB : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object h ? this == h : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>Destroyed at the end of the frame, as the engine does.</summary>
		public static void Destroy(Object o) { if (!IsNull(o)) Scene.s_hDestroyQueue.Add(o); }
		/// <summary>
		/// Only marks the object. No OnDestroy message is sent to any behaviour in this stub,
		/// unlike Unity, which calls OnDestroy on destroyed scripts that were awoken.
		/// </summary>
		internal virtual void DestroyNow() { m_bDestroyed = true; }

		/// <summary>A deep copy: a game object is copied with its children and components.</summary>
		public static Object Instantiate(Object o)
		{
			if (o is GameObject hObject) return hObject.Clone();
			if (o is Component hComponent) return hComponent.gameObject.Clone().GetComponent(hComponent.GetType());
			Object hCopy = o is Material hMaterial ? new Material(hMaterial) : (Object)o.MemberwiseClone();
			hCopy.m_bDestroyed = false;
			hCopy.name = o.name + "(Clone)";
			return hCopy;
		}
		public static Object Instantiate(Object o, Vector3 vPosition, Quaternion qRotation)
		{
			Object hCopy = Instantiate(o);
			Transform hTransform = hCopy is GameObject hObject ? hObject.transform : ((Component)hCopy).transform;
			hTransform.position = vPosition;
			hTransform.rotation = qRotation;
			return hCopy;
		}
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public class Component : Object
	{
		internal GameObject m_hGameObject;
		public GameObject gameObject { get { return m_hGameObject; } }
		public Transform transform { get { return m_hGameObject.transform; } }
		public Renderer renderer { get { return m_hGameObject.renderer; } }
		public Collider collider { get { return m_hGameObject.collider; } }
		public override string name { get { return m_hGameObject.name; } set { m_hGameObject.name = value; } }
		public string tag { get { return m_hGameObject.tag; } set { m_hGameObject.tag = value; } }
		public Component GetComponent(Type hType) { return m_hGameObject.GetComponent(hType); }
		public Component GetComponent(string sType) { return m_hGameObject.GetComponent(sType); }
		public T GetComponent<T>() where T : Component { return m_hGameObject.GetComponent<T>(); }
		internal virtual void OnAdded() { }
		internal override void DestroyNow()
		{
			base.DestroyNow();
			m_hGameObject?.m_hComponents.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Changing enabled sends no OnEnable or OnDisable message in this stub, and SetActive
		/// sends neither. Unity sends both.
		/// </summary>
		public bool enabled = true;
	}

	/// <summary>Scripts get the engine's messages, looked up by method name: Awake when added, Start
	/// before their first Update, Update and LateUpdate each frame while enabled on an active object.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken, m_bStarted;

		internal bool SendMessageToSelf(string sMethod, params object[] args)
		{
			MethodInfo hMethod = FindMethod(GetType(), sMethod, args.Length);
			if (hMethod == null) return false;
			try
			{
				hMethod.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
		static readonly Dictionary<(Type, string, int), MethodInfo> s_hMethodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static MethodInfo FindMethod(Type hType, string sMethod, int nArgs)
		{
			if (s_hMethodCache.TryGetValue((hType, sMethod, nArgs), out MethodInfo hFound)) return hFound;
			for (Type t = hType; t != null && t != typeof(MonoBehaviour) && hFound == null; t = t.BaseType)
				hFound = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == sMethod && m.GetParameters().Length == nArgs);
			return s_hMethodCache[(hType, sMethod, nArgs)] = hFound;
		}
		internal override void OnAdded()
		{
			if (m_hGameObject.activeInHierarchy) Awaken();
		}
		internal void Awaken()
		{
			if (m_bAwoken) return;
			m_bAwoken = true;
			SendMessageToSelf("Awake");
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> m_hComponents = new List<Component>();
		bool m_bActive = true;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
		/// in the project is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string sName, params Type[] hComponents)
		{
			name = sName;
			AddComponent(typeof(Transform));
			Scene.s_hObjects.Add(this);
			foreach (Type t in hComponents) AddComponent(t);
		}
		GameObject(bool bBare) { }

		public Transform transform { get { return (Transform)m_hComponents[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy { get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool bActive)
		{
			m_bActive = bActive;
			if (activeInHierarchy) AwakenTree();
		}
		void AwakenTree()
		{
			foreach (MonoBehaviour hBehaviour in m_hComponents.OfType<MonoBehaviour>().ToArray()) hBehaviour.Awaken();
			foreach (Transform hChild in transform.m_hChildren.ToArray())
				if (hChild.gameObject.m_bActive) hChild.gameObject.AwakenTree();
		}

		public Component AddComponent(Type hType)
		{
			if (!typeof(Component).IsAssignableFrom(hType) || hType.IsAbstract)
				throw new ArgumentException("AddComponent: " + hType + " is not a component that can be added");
			foreach (RequireComponent hRequire in hType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(hRequire.m_Type0) == null) AddComponent(hRequire.m_Type0);
			Component hComponent = (Component)Activator.CreateInstance(hType, true);
			hComponent.m_hGameObject = this;
			m_hComponents.Add(hComponent);
			hComponent.OnAdded();
			return hComponent;
		}
		/// <summary>The class is looked up by name in every loaded assembly.</summary>
		public Component AddComponent(string sType)
		{
			Type hType = Scene.FindComponentType(sType);
			if (hType == null) { Debug.LogError("AddComponent: no component class named " + sType); return null; }
			return AddComponent(hType);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type hType)
		{
			foreach (Component c in m_hComponents) if (hType.IsInstanceOfType(c) && !c.m_bDestroyed) return c;
			return null;
		}
		public Component GetComponent(string sType)
		{
			foreach (Component c in m_hComponents)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if ((t.Name == sType || t.FullName == sType) && !c.m_bDestroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>Finds an active object by name, or by a path of names separated by '/' (a leading
		/// '/' asks for a root object).</summary>
		public static GameObject Find(string sPath)
		{
			if (string.IsNullOrEmpty(sPath)) return null;
			bool bRoot = sPath[0] == '/';
			string[] sParts = sPath.Trim('/').Split('/');
			foreach (GameObject hObject in Scene.s_hObjects)
			{
				if (hObject.m_bDestroyed || hObject.name != sParts[sParts.Length - 1] || !hObject.activeInHierarchy) continue;
				Transform t = hObject.transform;
				int i = sParts.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == sParts[i]; i--) t = t.parent;
				if (i < 0 && (!bRoot || t.parent == null)) return hObject;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_bDestroyed) return;
			foreach (Transform hChild in transform.m_hChildren.ToArray()) hChild.gameObject.DestroyNow();
			transform.parent?.m_hChildren.Remove(transform);
			foreach (Component c in m_hComponents) c.m_bDestroyed = true;
			m_bDestroyed = true;
			Scene.s_hObjects.Remove(this);
		}

		/// <summary>Copies this object, its components and its children. Fields that point into the
		/// copied tree are pointed at the copies; shared assets (meshes, materials) stay shared.</summary>
		internal GameObject Clone()
		{
			Dictionary<Object, Object> hMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject hCopy = CloneTree(hMap, null);
			foreach (Object hNew in hMap.Values)
				if (hNew is Component c && !(c is Transform)) RemapFields(c, hMap);
			hCopy.name = name + "(Clone)";
			if (hCopy.activeInHierarchy) hCopy.AwakenTree();
			return hCopy;
		}
		GameObject CloneTree(Dictionary<Object, Object> hMap, Transform hParent)
		{
			GameObject hCopy = new GameObject(true) { name = name, layer = layer, tag = tag, m_bActive = m_bActive, hideFlags = hideFlags };
			hMap[this] = hCopy;
			Scene.s_hObjects.Add(hCopy);
			foreach (Component c in m_hComponents)
			{
				// A member-wise copy: every field, private or not, is carried over, and lists or
				// arrays stay shared with the original. Unity copies only serialized fields and
				// gives the clone its own lists.
				Component hNew = (Component)c.ShallowCopy();
				hNew.m_hGameObject = hCopy;
				if (hNew is MonoBehaviour b) { b.m_bAwoken = false; b.m_bStarted = false; }
				if (hNew is Transform t) { t.m_hChildren = new List<Transform>(); t.m_hParent = hParent; hParent?.m_hChildren.Add(t); }
				hCopy.m_hComponents.Add(hNew);
				hMap[c] = hNew;
			}
			foreach (Transform hChild in transform.m_hChildren) hChild.gameObject.CloneTree(hMap, hCopy.transform);
			return hCopy;
		}
		static void RemapFields(Component c, Dictionary<Object, Object> hMap)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object o && hMap.TryGetValue(o, out Object hNew))
						f.SetValue(c, hNew);
		}
	}

	/// <summary>Enumerates its children, as the engine's transform does.</summary>
	public class Transform : Component, System.Collections.IEnumerable
	{
		internal Transform m_hParent;
		internal List<Transform> m_hChildren = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public int childCount { get { return m_hChildren.Count; } }
		public System.Collections.IEnumerator GetEnumerator() { return m_hChildren.ToArray().GetEnumerator(); }
		/// <summary>Reparenting keeps the world position, rotation and scale, as the engine does.</summary>
		public Transform parent
		{
			get { return m_hParent; }
			set
			{
				if (value == m_hParent) return;
				for (Transform t = value; t != null; t = t.m_hParent) if (t == this) return;
				Vector3 vPosition = position, vScale = lossyScale;
				Quaternion qRotation = rotation;
				m_hParent?.m_hChildren.Remove(this);
				m_hParent = value;
				m_hParent?.m_hChildren.Add(this);
				position = vPosition;
				rotation = qRotation;
				Vector3 vParentScale = m_hParent != null ? m_hParent.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(vScale.x, vParentScale.x), Divide(vScale.y, vParentScale.y), Divide(vScale.z, vParentScale.z));
			}
		}
		static float Divide(float a, float b) { return b != 0f ? a / b : a; }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return m_hParent != null ? m_hParent.localToWorldMatrix * m : m;
			}
		}
		public Vector3 position
		{
			get { return m_hParent != null ? m_hParent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_hParent != null ? m_hParent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_hParent != null ? m_hParent.rotation * localRotation : localRotation; }
			set { localRotation = m_hParent != null ? Quaternion.Inverse(m_hParent.rotation) * value : value; }
		}
		public Vector3 lossyScale { get { return m_hParent != null ? Vector3.Scale(m_hParent.lossyScale, localScale) : localScale; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 TransformPoint(Vector3 v) { return localToWorldMatrix.MultiplyPoint3x4(v); }
		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 vLocal = m_hParent != null ? m_hParent.InverseTransformPoint(v) : v;
			vLocal = Quaternion.Inverse(localRotation) * (vLocal - localPosition);
			return new Vector3(Divide(vLocal.x, localScale.x), Divide(vLocal.y, localScale.y), Divide(vLocal.z, localScale.z));
		}
		public void Translate(Vector3 v) { localPosition += localRotation * v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 vEuler) { localRotation = localRotation * Quaternion.Euler(vEuler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		/// <summary>A child by name, or by a path of child names separated by '/'; inactive children count.</summary>
		public Transform Find(string sPath)
		{
			Transform t = this;
			foreach (string sPart in sPath.Split('/'))
			{
				t = t.m_hChildren.FirstOrDefault(c => c.name == sPart && !c.m_bDestroyed);
				if (t == null) return null;
			}
			return t;
		}
	}

	/// <summary>What the engine does between the scripts: the objects of the scene, the frames and their messages.</summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> s_hObjects = new List<GameObject>();
		internal static readonly List<Object> s_hDestroyQueue = new List<Object>();

		/// <summary>Looks in the assemblies loaded beside the engine (the game's own).</summary>
		internal static Type FindComponentType(string sType)
		{
			foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Component).Assembly).Assemblies)
			{
				Type t = a.GetType(sType) ?? a.GetType("UnityEngine." + sType);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject hObject in s_hObjects.ToArray())
				if (!hObject.m_bDestroyed && hObject.activeInHierarchy)
					foreach (MonoBehaviour b in hObject.m_hComponents.OfType<MonoBehaviour>().ToArray())
						if (b.enabled && !b.m_bDestroyed) yield return b;
		}

		internal static void RunFrame()
		{
			foreach (MonoBehaviour b in LiveBehaviours().ToArray())
			{
				if (b.m_bDestroyed || !b.enabled) continue;
				b.Awaken();
				// Start runs just before the same behaviour's Update, so a later behaviour's Start
				// can come after an earlier one's Update in the same frame. Unity calls every
				// pending Start before any Update of that frame.
				if (!b.m_bStarted) { b.m_bStarted = true; b.SendMessageToSelf("Start"); }
				b.SendMessageToSelf("Update");
			}
			foreach (MonoBehaviour b in LiveBehaviours().ToArray())
				if (b.m_bStarted && !b.m_bDestroyed && b.enabled) b.SendMessageToSelf("LateUpdate");
			AudioSource.AdvanceAll(Time.deltaTime);
			Camera.RenderAll();
			foreach (Object o in s_hDestroyQueue.ToArray()) o.DestroyNow();
			s_hDestroyQueue.Clear();
		}

		internal static void SendToAll(string sMethod, params object[] args)
		{
			foreach (MonoBehaviour b in LiveBehaviours().ToArray()) b.SendMessageToSelf(sMethod, args);
		}

		internal static void Clear()
		{
			foreach (GameObject hObject in s_hObjects.ToArray()) hObject.DestroyNow();
			s_hObjects.Clear();
			s_hDestroyQueue.Clear();
		}
	}
}
