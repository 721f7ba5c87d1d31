// Stands in for Unity 5.4's navigation (UnityEngine.NavMeshAgent, NavMesh, NavMeshHit): no mesh; an agent walks
// a straight line to its destination at its speed each frame, facing its motion.
using System.Collections.Generic;

namespace UnityEngine
{

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		// no mesh: every point is on it
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	public sealed class NavMeshAgent : Behaviour
	{
		internal static readonly List<NavMeshAgent> s_Agents = new List<NavMeshAgent>();
		Vector3 m_Destination;
		bool m_HasPath;
		public float speed = 3.5f;
		public float stoppingDistance;

		public Vector3 destination { get => m_HasPath ? m_Destination : transform.position; set => SetDestination(value); }
		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
			m_Destination = target;
			m_HasPath = true;
			return true;
		}
		/// <summary>
		/// Here this only needs the agent enabled and active; Unity also needs it placed on a
		/// NavMesh.
		/// </summary>
		public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;

		internal static void StepAll()
		{
			foreach (NavMeshAgent a in s_Agents.ToArray()) a.Step(Time.deltaTime);
		}

		void Step(float dt)
		{
			if (m_Destroyed || !isOnNavMesh || !m_HasPath || dt <= 0f) return;
			Transform t = transform;
			Vector3 to = m_Destination - t.position;
			float dist = to.magnitude;
			if (dist <= Mathf.Max(stoppingDistance, 1E-3f)) return;
			float stepLen = Mathf.Min(speed * dt, dist - stoppingDistance > 0f ? dist - stoppingDistance : dist);
			Vector3 step = to / dist * stepLen;
			t.position += step;
			Vector3 flat = new Vector3(step.x, 0f, step.z);
			// The agent faces its motion at once, whereas Unity turns it at the agent's angular
			// speed.
			if (flat.sqrMagnitude > 1E-8f) t.rotation = Quaternion.LookRotation(flat);
		}
	}
}
