// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (var call in listeners.ToArray())
				call();
		}
	}
}
