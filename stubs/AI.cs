// Stand-in for the Unity engine's navigation, kept plain: the host adds walkable boxes, a path is
// complete with straight corners when both ends lie on one box, and agents walk the corners.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct NavMeshHit { public Vector3 position; public float distance; }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		internal static readonly List<Bounds> areas = new List<Bounds>();
		const float onMesh = 1f;

		/// <summary>Host side: adds a walkable box; its top face is the walkable floor.</summary>
		public static void AddArea(Bounds area) => areas.Add(area);

		static Vector3 Project(Bounds area, Vector3 p)
		{
			var c = area.ClosestPoint(p);
			return new Vector3(c.x, area.max.y, c.z);
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { distance = Mathf.Infinity };
			foreach (var area in areas)
			{
				var p = Project(area, sourcePosition);
				float d = Vector3.Distance(p, sourcePosition);
				if (d <= maxDistance && d < hit.distance) hit = new NavMeshHit { position = p, distance = d };
			}
			return hit.distance <= maxDistance;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			var start = areas.Where(a => Vector3.Distance(Project(a, sourcePosition), sourcePosition) <= onMesh).ToList();
			if (start.Count == 0)
			{
				path.status = NavMeshPathStatus.PathInvalid;
				path.corners = new Vector3[0];
				return false;
			}
			int end = start.FindIndex(a => Vector3.Distance(Project(a, targetPosition), targetPosition) <= onMesh);
			bool complete = end >= 0;
			var area = start[complete ? end : 0];
			path.status = complete ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
			path.corners = new[] { Project(area, sourcePosition), Project(area, targetPosition) };
			return true;
		}
	}

	public class NavMeshObstacle : Behaviour { }

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, stoppingDistance;
		public bool isStopped;
		NavMeshPath path = new NavMeshPath();
		int corner = 1;

		public NavMeshPathStatus pathStatus => path.status;

		public Vector3 destination
		{
			get => path.corners.Length > 0 ? path.corners[path.corners.Length - 1] : transform.position;
			set { var p = new NavMeshPath(); CalculatePath(value, p); SetPath(p); }
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, -1, path);

		public bool SetPath(NavMeshPath path)
		{
			this.path = new NavMeshPath { corners = path.corners.ToArray(), status = path.status };
			corner = 1;
			return path.corners.Length > 0;
		}

		public float remainingDistance
		{
			get
			{
				if (corner >= path.corners.Length) return 0f;
				float d = Vector3.Distance(transform.position, path.corners[corner]);
				for (int i = corner; i < path.corners.Length - 1; i++) d += Vector3.Distance(path.corners[i], path.corners[i + 1]);
				return d;
			}
		}

		internal override void Tick()
		{
			if (isStopped || corner >= path.corners.Length || remainingDistance <= stoppingDistance) return;
			var to = path.corners[corner] - transform.position;
			float step = speed * Time.deltaTime;
			if (to.magnitude <= step) { transform.position = path.corners[corner]; corner++; }
			else transform.position += to.normalized * step;
			if (new Vector3(to.x, 0, to.z).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z), Vector3.up);
		}
	}
}
