// Stand-in for Unity's Animator, RuntimeAnimatorController and AnimatorStateInfo. There are no clips: a controller
// lists its states' lengths and transitions, and the Animator plays them over (scaled) time while it is active and
// enabled, starting over from the default state whenever it becomes active or enabled again, as Unity's does.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	// The state machine of an animator controller, as the scene that uses it sets it up.
	public class RuntimeAnimatorController : Object
	{
		public string defaultState = "";
		public Dictionary<string, float> lengths = new Dictionary<string, float>();      // seconds; 1 if not listed
		public Dictionary<string, string> exits = new Dictionary<string, string>();      // state -> next state once it has played through
		public Dictionary<string, string> triggers = new Dictionary<string, string>();   // "state/trigger" -> next state

		// As a prefab writes it: "Default State:length>Next From/trigger>Next ..." (space-separated; length 1 if not given).
		public static RuntimeAnimatorController Parse(string spec)
		{
			string[] parts = spec.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			var controller = new RuntimeAnimatorController { defaultState = parts.Length > 0 ? parts[0] : "" };
			for (int i = 1; i < parts.Length; i++)
			{
				string name = parts[i], next = null;
				int arrow = name.IndexOf('>');
				if (arrow >= 0) { next = name.Substring(arrow + 1); name = name.Substring(0, arrow); }
				if (name.IndexOf('/') >= 0) { controller.triggers[name] = next; continue; }
				int colon = name.IndexOf(':');
				float length = colon >= 0 ? float.Parse(name.Substring(colon + 1), System.Globalization.CultureInfo.InvariantCulture) : 1f;
				if (colon >= 0) name = name.Substring(0, colon);
				controller.lengths[name] = length;
				if (next != null) controller.exits[name] = next;
			}
			return controller;
		}

		internal string NameOf(int hash)
		{
			var names = new List<string> { defaultState };
			names.AddRange(lengths.Keys);
			names.AddRange(exits.Keys);
			names.AddRange(exits.Values);
			names.AddRange(triggers.Values);
			return names.Find(n => Animator.StringToHash(n) == hash);
		}

		internal float LengthOf(string state)
		{
			float length;
			return state != null && lengths.TryGetValue(state, out length) ? length : 1f;
		}
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		int stateHash;
		float stateTime, syncedAt, speedValue = 1f;
		bool wasRunning;
		readonly HashSet<string> setTriggers = new HashSet<string>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get { return speedValue; } set { Sync(); speedValue = value; } }

		public static int StringToHash(string name)
		{
			// a null name hashes as the empty one (an NPC loaded mid-attack asks for its unset attack state)
			var bytes = Encoding.UTF8.GetBytes(name ?? "");
			return (int)Crc32.Compute(bytes, 0, bytes.Length);
		}

		public void Play(string stateName) { Play(StringToHash(stateName)); }

		public void Play(int stateNameHash)
		{
			Sync();
			stateHash = stateNameHash;
			stateTime = 0f;
		}

		// Whether the controller has the state (one layer here).
		public bool HasState(int layerIndex, int stateID)
		{
			return runtimeAnimatorController != null && runtimeAnimatorController.NameOf(stateID) != null;
		}

		public void SetTrigger(string name)
		{
			Sync();
			setTriggers.Add(name);
			Transit();
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			float length = runtimeAnimatorController != null ? runtimeAnimatorController.LengthOf(runtimeAnimatorController.NameOf(stateHash)) : 1f;
			return new AnimatorStateInfo { shortNameHash = stateHash, normalizedTime = stateTime / length };
		}

		internal override void OnEnabledChanged() { Sync(); }

		// Brings the state up to now: the time since the last look is played if the animator was running,
		// and it starts over from the default state if it has been (re)activated or (re)enabled since.
		void Sync()
		{
			if (wasRunning)
			{
				stateTime += (Time.time - syncedAt) * speedValue;
				Transit();
			}
			bool running = isActiveAndEnabled;
			if (running && !wasRunning)
			{
				setTriggers.Clear();
				stateHash = StringToHash(runtimeAnimatorController != null ? runtimeAnimatorController.defaultState : "");
				stateTime = 0f;
			}
			wasRunning = running;
			syncedAt = Time.time;
		}

		// Takes the transitions: a set trigger the current state listens to, or the state's exit once it has played through.
		void Transit()
		{
			var controller = runtimeAnimatorController;
			for (int step = 0; controller != null && step < 100; step++)
			{
				string state = controller.NameOf(stateHash), next = null, fired = null;
				foreach (var trigger in setTriggers)
					if (controller.triggers.TryGetValue(state + "/" + trigger, out next)) { fired = trigger; break; }
				if (fired != null)
				{
					setTriggers.Remove(fired);
					stateTime = 0f;
				}
				else if (state != null && stateTime >= controller.LengthOf(state) && controller.exits.TryGetValue(state, out next))
					stateTime -= controller.LengthOf(state);
				else
					return;
				stateHash = StringToHash(next);
			}
		}
	}
}
