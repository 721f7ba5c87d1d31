/*
 * Item subtype that adds a single float damage value.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Ammo : Item 
			{
				public float Damage;
			}
		}
	}
}
