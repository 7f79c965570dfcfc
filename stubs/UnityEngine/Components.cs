// Stand-in for Unity's built-in components (rendering, camera, animation, audio, particles and 2D
// physics), written for the headless build. Nothing is drawn or heard: sounds, animator parameters
// and the like are printed, and colliders are the boxes around their points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Sprite : Object {}

	public class Material : Object {
		public Color color = Color.white;
		internal Renderer owner;

		public Material() {}
		public Material(Material source) { if (source != null) color = source.color; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material instance;

		/// <summary>This renderer's own copy of its material, as in Unity, so clones do not share one.</summary>
		public Material material {
			get {
				if (instance == null || instance.owner != this) instance = new Material(instance) { owner = this };
				return instance;
			}
			set { instance = value; }
		}

		/// <summary>Inside the main camera's view.</summary>
		public bool isVisible {
			get {
				Camera camera = Camera.main;
				if (camera == null) return false;
				Vector3 p = transform.position - camera.transform.position;
				float height = camera.orthographicSize;
				return Mathf.Abs(p.y) <= height && Mathf.Abs(p.x) <= height * Screen.width / Screen.height;
			}
		}
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer {}

	public class Mesh : Object {
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;

		// Normals and bounds are what drawing needs, and nothing is drawn.
		public void RecalculateNormals() {}
		public void RecalculateBounds() {}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class GUIElement : Behaviour {}

	/// <summary>An orthographic camera.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main {
			get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}

		/// <summary>Screen pixels, origin bottom left, to world; z is the distance from the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float height = orthographicSize * 2;
			float width = height * Screen.width / Screen.height;
			return transform.position + new Vector3((p.x / Screen.width - 0.5f) * width, (p.y / Screen.height - 0.5f) * height, p.z);
		}
	}

	public class Animator : Behaviour {
		public void SetBool(string name, bool value) { Console.WriteLine("animator " + gameObject.name + " " + name + " " + value); }
		public void SetTrigger(string name) { Console.WriteLine("animator " + gameObject.name + " " + name); }
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;

		public void Play() { Console.WriteLine("sound " + clip.name); }
	}

	public class ParticleSystem : Component {
		public float emissionRate = 10;
		// No particles are simulated, so there is nothing to stop.
		public void Stop() {}
	}

	public class Collider2D : Behaviour {
		internal virtual Vector2[] Shape() {
			return new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };
		}

		/// <summary>The world box around the collider's points.</summary>
		internal Box Bounds() {
			Vector2[] world = Shape().Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
			return new Box { min = new Vector2(world.Min(p => p.x), world.Min(p => p.y)), max = new Vector2(world.Max(p => p.x), world.Max(p => p.y)) };
		}

		public bool OverlapPoint(Vector2 point) {
			Box b = Bounds();
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class PolygonCollider2D : Collider2D {
		/// <summary>A unit square until points are set.</summary>
		public Vector2[] points;

		public PolygonCollider2D() { points = base.Shape(); }

		internal override Vector2[] Shape() { return points; }
	}

	internal struct Box {
		public Vector2 min;
		public Vector2 max;

		public bool Overlaps(Box o) {
			return min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y;
		}

		/// <summary>Distance along the ray to the box, 0 from inside, -1 when it misses.</summary>
		public float Cast(Vector2 origin, Vector2 direction) {
			float near = 0;
			float far = float.MaxValue;
			float[] o = { origin.x, origin.y };
			float[] d = { direction.x, direction.y };
			float[] lo = { min.x, min.y };
			float[] hi = { max.x, max.y };
			for (int i = 0; i < 2; i++) {
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo[i] || o[i] > hi[i]) return -1;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : -1;
		}
	}

	public struct RaycastHit2D {
		public Vector2 point;
		public Collider2D collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D {
		internal static IEnumerable<Collider2D> Active() {
			return Engine.Live().SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled);
		}

		/// <summary>The nearest enabled collider along the ray; a ray that starts inside one hits it at the origin.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			direction = direction.normalized;
			RaycastHit2D hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (Collider2D c in Active()) {
				float t = c.Bounds().Cast(origin, direction);
				if (t >= 0 && t < best) {
					best = t;
					hit = new RaycastHit2D { collider = c, point = origin + direction * t };
				}
			}
			return hit;
		}
	}
}
