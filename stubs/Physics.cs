// Stand-in for the Unity engine's physics, kept plain: colliders are axis-aligned boxes in world
// space (rotation ignored), rays and overlaps test them, and a collider that starts to overlap a
// trigger sends OnTriggerEnter to both objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct LayerMask
	{
		static readonly string[] layerNames = new string[32];
		static LayerMask() { layerNames[0] = "Default"; layerNames[1] = "TransparentFX"; layerNames[2] = "Ignore Raycast"; layerNames[4] = "Water"; layerNames[5] = "UI"; }
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
		public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
		public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
		/// <summary>Host side: names a user layer, as the project settings do.</summary>
		public static void SetLayerName(int layer, string layerName) => layerNames[layer] = layerName;
	}

	public class Rigidbody : Component { public bool isKinematic; }
	public class Joint : Component { }

	public class Renderer : Behaviour
	{
		/// <summary>
		/// Bounds here are a box at the transform's position sized by its lossyScale, so they
		/// ignore the mesh and rotation, unlike Unity, whose Renderer.bounds enclose the rendered
		/// mesh in world space.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Abs(transform.lossyScale));
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;
		public Bounds bounds => new Bounds(transform.TransformPoint(LocalCenter), Renderer.Abs(Vector3.Scale(transform.lossyScale, LocalSize)));
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override Vector3 LocalCenter => center;
		/// <summary>
		/// Rays and overlaps in this stub test the capsule's whole bounding box, while Unity tests
		/// the rounded capsule shape.
		/// </summary>
		internal override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query) =>
			Engine.objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)
				.SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled && !(c.isTrigger && query == QueryTriggerInteraction.Ignore));

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			var dir = direction.normalized;
			float best = maxDistance;
			foreach (var c in Colliders(layerMask, queryTriggerInteraction))
				if (Intersect(c, origin, dir, out float t, out Vector3 normal) && t > 0 && t <= best)
				{
					best = t;
					hitInfo = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
				}
			return hitInfo.collider != null;
		}

		static bool Intersect(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			var b = c.bounds;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-8f) { if (oo[i] < lo[i] || oo[i] > hi[i]) { t = 0; normal = default; return false; } continue; }
				float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
				if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			var n = new float[3];
			n[axis] = dd[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			return near <= far;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Colliders(layerMask, queryTriggerInteraction).Where(c => Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToArray();

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;

		internal static void CheckTriggers()
		{
			var all = Colliders(~0, QueryTriggerInteraction.Collide).ToList();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var trigger in all.Where(c => c.isTrigger))
				foreach (var other in all)
					if (other != trigger && other.transform.root != trigger.transform.root && Overlap(trigger.bounds, other.bounds)) now.Add((trigger, other));
			foreach (var (trigger, other) in now.Where(p => !touching.Contains(p)).ToList())
			{
				// No Rigidbody is needed for these OnTriggerEnter calls, unlike Unity, which sends
				// trigger events only when at least one of the two colliders has a Rigidbody.
				if (trigger.destroyed || other.destroyed) continue;
				trigger.SendMessage("OnTriggerEnter", other);
				if (!other.isTrigger) other.SendMessage("OnTriggerEnter", trigger);
			}
			touching.Clear();
			touching.UnionWith(now);
		}
	}
}
