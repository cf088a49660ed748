// Stand-in for the Unity engine (not the engine itself): meshes, materials, textures, renderers,
// cameras, text and physics queries. They hold their values and answer queries for real; no
// renderer is rebuilt, so nothing is drawn and Graphics.Blit does nothing more.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_hShaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Always true here, while in Unity it is false for a shader the graphics device cannot
		/// run.
		/// </summary>
		public bool isSupported { get { return true; } }
		/// <summary>Every shader name is known: the stand-in draws nothing, so each is a named placeholder.</summary>
		public static Shader Find(string sName)
		{
			// Each new name gets a placeholder cached by name, so repeated calls give the same
			// object; Unity instead returns null for a shader it does not have.
			if (!s_hShaders.TryGetValue(sName, out Shader hShader)) s_hShaders[sName] = hShader = new Shader { name = sName };
			return hShader;
		}
		/// <summary>
		/// Empty here; in Unity this compiles every loaded shader ahead of use.
		/// </summary>
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_hProperties = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader hShader) { shader = hShader; name = hShader != null ? hShader.name : ""; }
		public Material(Material hSource)
		{
			shader = hSource.shader;
			name = hSource.name;
			foreach (var kv in hSource.m_hProperties) m_hProperties[kv.Key] = kv.Value;
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string sName, Color c) { m_hProperties[sName] = c; }
		public void SetFloat(string sName, float f) { m_hProperties[sName] = f; }
		public void SetTexture(string sName, Texture t) { m_hProperties[sName] = t; }
		public void SetVector(string sName, Vector4 v) { m_hProperties[sName] = v; }
		public Texture GetTexture(string sName) { return m_hProperties.TryGetValue(sName, out object o) ? o as Texture : null; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		readonly Color[] m_hPixels;
		public TextureFormat format;
		public Texture2D(int nWidth, int nHeight) : this(nWidth, nHeight, TextureFormat.ARGB32, true) { }
		public Texture2D(int nWidth, int nHeight, TextureFormat eFormat, bool bMipmap) : this(nWidth, nHeight, eFormat, bMipmap, false) { }
		/// <summary>
		/// bMipmap and bLinear are ignored, so no mip levels or colour-space choice are kept,
		/// unlike Unity.
		/// </summary>
		public Texture2D(int nWidth, int nHeight, TextureFormat eFormat, bool bMipmap, bool bLinear)
		{
			width = nWidth; height = nHeight; format = eFormat;
			m_hPixels = new Color[Math.Max(0, nWidth * nHeight)];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_hPixels[y * width + x] = c; }
		/// <summary>
		/// Does nothing here; in Unity this uploads the SetPixel changes to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTextureFormat format;
		public int depth;
		public RenderTexture(int nWidth, int nHeight, int nDepth) : this(nWidth, nHeight, nDepth, RenderTextureFormat.Default) { }
		public RenderTexture(int nWidth, int nHeight, int nDepth, RenderTextureFormat eFormat) { width = nWidth; height = nHeight; depth = nDepth; format = eFormat; }
		/// <summary>
		/// Each call makes a new texture, where Unity hands out pooled ones; ReleaseTemporary,
		/// Create and Release below do nothing, and Create reports success without allocating
		/// anything.
		/// </summary>
		public static RenderTexture GetTemporary(int nWidth, int nHeight) { return new RenderTexture(nWidth, nHeight, 0); }
		public static RenderTexture GetTemporary(int nWidth, int nHeight, int nDepth) { return new RenderTexture(nWidth, nHeight, nDepth); }
		public static RenderTexture GetTemporary(int nWidth, int nHeight, int nDepth, RenderTextureFormat eFormat) { return new RenderTexture(nWidth, nHeight, nDepth, eFormat); }
		public static void ReleaseTemporary(RenderTexture t) { }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Mesh : Object
	{
		Vector3[] m_hVertices = new Vector3[0];
		int[] m_hTriangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		public Vector3[] vertices { get { return (Vector3[])m_hVertices.Clone(); } set { m_hVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		/// <summary>Assigning triangles recalculates the bounds, as the engine does.</summary>
		public int[] triangles { get { return (int[])m_hTriangles.Clone(); } set { m_hTriangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return m_hVertices.Length; } }
		public void RecalculateBounds()
		{
			if (m_hVertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 vMin = m_hVertices[0], vMax = m_hVertices[0];
			foreach (Vector3 v in m_hVertices) { vMin = Vector3.Min(vMin, v); vMax = Vector3.Max(vMax, v); }
			Bounds b = new Bounds(); b.SetMinMax(vMin, vMax); bounds = b;
		}
		public void Optimize() { }
		public void MarkDynamic() { }
		internal Vector3[] RawVertices { get { return m_hVertices; } }
		internal int[] RawTriangles { get { return m_hTriangles; } }
	}

	public class MeshFilter : Component
	{
		Mesh m_hMesh;
		bool m_bInstanced;
		public Mesh sharedMesh { get { return m_hMesh; } set { m_hMesh = value; m_bInstanced = false; } }
		/// <summary>Reading mesh gives this filter its own copy of a shared mesh, as the engine does.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_hMesh == null) { m_hMesh = new Mesh(); m_bInstanced = true; }
				else if (!m_bInstanced) { m_hMesh = CopyMesh(m_hMesh); m_bInstanced = true; }
				return m_hMesh;
			}
			set { m_hMesh = value; m_bInstanced = true; }
		}
		static Mesh CopyMesh(Mesh h)
		{
			Mesh c = new Mesh { name = h.name + " Instance", vertices = h.vertices, uv = (Vector2[])h.uv.Clone(), uv2 = (Vector2[])h.uv2.Clone(), colors = (Color[])h.colors.Clone() };
			c.triangles = h.triangles;
			c.bounds = h.bounds;
			return c;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		Material m_hMaterial;
		bool m_bInstanced;
		public Material sharedMaterial { get { return m_hMaterial; } set { m_hMaterial = value; m_bInstanced = false; } }
		/// <summary>Reading material gives this renderer its own copy of a shared material, as the engine does.</summary>
		public Material material
		{
			get
			{
				if (m_hMaterial != null && !m_bInstanced) { m_hMaterial = new Material(m_hMaterial) { name = m_hMaterial.name + " (Instance)" }; m_bInstanced = true; }
				return m_hMaterial;
			}
			set { m_hMaterial = value; m_bInstanced = true; }
		}
		/// <summary>The world-space box around the object's mesh, or around its text's lines.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter hFilter = gameObject.GetComponent<MeshFilter>();
				TextMesh hText = gameObject.GetComponent<TextMesh>();
				if (hFilter == null && hText != null) return WorldBounds(transform, hText.LocalBounds());
				return WorldBounds(transform, hFilter != null ? hFilter.sharedMesh : null);
			}
		}
		internal static Bounds WorldBounds(Transform transform, Mesh hMesh)
		{
			if (hMesh == null) return new Bounds(transform.position, Vector3.zero);
			return WorldBounds(transform, hMesh.bounds);
		}
		static Bounds WorldBounds(Transform transform, Bounds hLocal)
		{
			Bounds b = new Bounds();
			for (int i = 0; i < 8; i++)
			{
				Vector3 vCorner = hLocal.center + Vector3.Scale(hLocal.extents, new Vector3((i & 1) != 0 ? 1 : -1, (i & 2) != 0 ? 1 : -1, (i & 4) != 0 ? 1 : -1));
				Vector3 vWorld = transform.TransformPoint(vCorner);
				if (i == 0) b = new Bounds(vWorld, Vector3.zero); else b.Encapsulate(vWorld);
			}
			return b;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
		public Bounds bounds { get { return Renderer.WorldBounds(transform, (this as MeshCollider)?.sharedMesh); } }
		internal virtual bool Raycast(Ray hRay, float fRadius, out float fDistance) { fDistance = 0f; return false; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		/// <summary>A new collider takes the mesh of the object's filter, as the engine does.</summary>
		internal override void OnAdded()
		{
			MeshFilter hFilter = gameObject.GetComponent<MeshFilter>();
			if (hFilter != null) sharedMesh = hFilter.sharedMesh;
		}
		/// <summary>Tests the ray (swept by fRadius) against each triangle of the mesh in world space; both faces count.</summary>
		internal override bool Raycast(Ray hRay, float fRadius, out float fDistance)
		{
			// Both faces count here, while Unity's queries by default skip the back faces of a
			// mesh collider.
			fDistance = float.MaxValue;
			if (sharedMesh == null) return false;
			Vector3[] hLocal = sharedMesh.RawVertices;
			int[] hTriangles = sharedMesh.RawTriangles;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] hWorld = new Vector3[hLocal.Length];
			for (int i = 0; i < hLocal.Length; i++) hWorld[i] = m.MultiplyPoint3x4(hLocal[i]);
			for (int i = 0; i + 2 < hTriangles.Length; i += 3)
			{
				if (hTriangles[i] >= hWorld.Length || hTriangles[i + 1] >= hWorld.Length || hTriangles[i + 2] >= hWorld.Length) continue;
				Vector3 a = hWorld[hTriangles[i]], b = hWorld[hTriangles[i + 1]], c = hWorld[hTriangles[i + 2]];
				if (Physics.RayTriangle(hRay, a, b, c, out float t) || (fRadius > 0f && Physics.RayNearTriangle(hRay, a, b, c, fRadius, out t)))
					fDistance = Math.Min(fDistance, t);
			}
			return fDistance < float.MaxValue;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Vector3 point;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray hRay, out RaycastHit hHit) { return Cast(hRay, 0f, float.PositiveInfinity, DefaultRaycastLayers, out hHit); }
		public static bool Raycast(Ray hRay, out RaycastHit hHit, float fMaxDistance) { return Cast(hRay, 0f, fMaxDistance, DefaultRaycastLayers, out hHit); }
		public static bool Raycast(Ray hRay, out RaycastHit hHit, float fMaxDistance, int nLayerMask) { return Cast(hRay, 0f, fMaxDistance, nLayerMask, out hHit); }
		public static bool Raycast(Vector3 vOrigin, Vector3 vDirection) { return Cast(new Ray(vOrigin, vDirection), 0f, float.PositiveInfinity, DefaultRaycastLayers, out _); }
		public static bool SphereCast(Vector3 vOrigin, float fRadius, Vector3 vDirection, out RaycastHit hHit) { return Cast(new Ray(vOrigin, vDirection), fRadius, float.PositiveInfinity, DefaultRaycastLayers, out hHit); }

		/// <summary>The nearest collider on an active object, in a layer of the mask, that the ray meets.</summary>
		static bool Cast(Ray hRay, float fRadius, float fMaxDistance, int nLayerMask, out RaycastHit hHit)
		{
			hHit = new RaycastHit();
			float fBest = fMaxDistance;
			foreach (GameObject hObject in Scene.s_hObjects.ToArray())
			{
				if (hObject.m_bDestroyed || !hObject.activeInHierarchy || (nLayerMask & (1 << hObject.layer)) == 0) continue;
				foreach (Collider hCollider in hObject.m_hComponents.OfType<Collider>())
					if (hCollider.enabled && hCollider.Raycast(hRay, fRadius, out float t) && t <= fBest)
					{
						fBest = t;
						hHit = new RaycastHit { collider = hCollider, distance = t, point = hRay.GetPoint(t) };
					}
			}
			return hHit.collider != null;
		}

		internal static bool RayTriangle(Ray r, Vector3 a, Vector3 b, Vector3 c, out float t)
		{
			t = 0f;
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(r.direction, e2);
			float fDet = Vector3.Dot(e1, p);
			if (Math.Abs(fDet) < 1E-10f) return false;
			float fInv = 1f / fDet;
			Vector3 s = r.origin - a;
			float u = Vector3.Dot(s, p) * fInv;
			if (u < 0f || u > 1f) return false;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(r.direction, q) * fInv;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, q) * fInv;
			return t >= 0f;
		}

		/// <summary>True where the ray passes within fRadius of an edge of the triangle.</summary>
		internal static bool RayNearTriangle(Ray r, Vector3 a, Vector3 b, Vector3 c, float fRadius, out float t)
		{
			t = float.MaxValue;
			// Unity sweeps a true sphere; here only the centre ray against faces and 17 sample
			// points on each edge are tested, so a sphere that grazes an edge between samples can
			// miss.
			foreach (var (p, q) in new[] { (a, b), (b, c), (c, a) })
				for (int i = 0; i <= 16; i++)
				{
					Vector3 vPoint = Vector3.Lerp(p, q, i / 16f);
					float fAlong = Vector3.Dot(vPoint - r.origin, r.direction);
					if (fAlong < 0f) continue;
					if ((r.GetPoint(fAlong) - vPoint).magnitude <= fRadius) t = Math.Min(t, fAlong);
				}
			return t < float.MaxValue;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		static IEnumerable<Camera> Enabled()
		{
			return Scene.s_hObjects.Where(o => !o.m_bDestroyed && o.activeInHierarchy).SelectMany(o => o.m_hComponents.OfType<Camera>()).Where(c => c.enabled);
		}
		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main { get { return Enabled().FirstOrDefault(c => c.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return Enabled().ToArray(); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		/// <summary>Each enabled camera "renders": its post effects get OnRenderImage with source and
		/// destination textures of its size, as the engine calls them; nothing is drawn.</summary>
		internal static void RenderAll()
		{
			foreach (Camera hCamera in allCameras)
			{
				Rect r = hCamera.pixelRect;
				RenderTexture hSource = new RenderTexture(Math.Max(1, (int)r.width), Math.Max(1, (int)r.height), 24);
				foreach (MonoBehaviour b in hCamera.gameObject.m_hComponents.OfType<MonoBehaviour>().ToArray())
				{
					if (!b.enabled || !b.m_bStarted) continue;
					RenderTexture hDestination = new RenderTexture(hSource.width, hSource.height, 0);
					if (b.SendMessageToSelf("OnRenderImage", hSource, hDestination)) hSource = hDestination;
				}
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public int fontSize;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;

		/// <summary>The box the text's lines take in the object's own space: each line a tenth of the
		/// font size high, each character half as wide as a line is high, placed by the anchor.</summary>
		internal Bounds LocalBounds()
		{
			if (string.IsNullOrEmpty(text)) return new Bounds();
			string[] asLine = text.Split('\n');
			// A fontSize of 0 gives an empty box here, whereas Unity's TextMesh then uses the
			// font's own size; widths are estimated from the character count, not measured from
			// glyphs.
			float fLine = fontSize * 0.1f, fWidth = asLine.Max(s => s.Length) * fLine * 0.5f, fHeight = asLine.Length * fLine;
			int nAnchor = (int)anchor;
			return new Bounds(new Vector3((1 - nAnchor % 3) * fWidth * 0.5f, (nAnchor / 3 - 1) * fHeight * 0.5f, 0f), new Vector3(fWidth, fHeight, 0f));
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture hSource, RenderTexture hDestination) { }
		public static void Blit(Texture hSource, RenderTexture hDestination, Material hMaterial) { }
		public static void Blit(Texture hSource, RenderTexture hDestination, Material hMaterial, int nPass) { }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed value here, whatever the device, unlike Unity, which asks the hardware.
		/// </summary>
		public static bool supportsImageEffects { get { return true; } }
		/// <summary>Megabytes of video memory the stand-in reports; the host may set it.</summary>
		public static int graphicsMemorySize = 1024;
	}
}
