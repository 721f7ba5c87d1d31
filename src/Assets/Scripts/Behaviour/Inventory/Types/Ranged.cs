/*
 * Weapon subtype with accuracy, an ammo identifier and attack sounds.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Ranged : Weapon 
			{
				public float Accuracy;
				public string Ammo;

				[SerializeField]
				private AudioClip[] audioClipsAttack;

				public AudioClip GetRandomClip()
				{
					// The int overload of Random.Range excludes the maximum, so any clip index can
					// be picked.
					return audioClipsAttack[Random.Range(0, audioClipsAttack.Length)];
				}
			}
		}
	}
}
