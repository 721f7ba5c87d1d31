/*
 * Item subtype that adds a single float Guard value.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Outfit : Item 
			{
				public float Guard;
			}
		}
	}
}
