/*
 * Item subtype that adds integer damage and a float attack interval.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Weapon : Item 
			{
				public int Damage;
				public float Interval;
			}
		}
	}
}
