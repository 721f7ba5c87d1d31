/*
 * Item subtype linked to a LandedPlant, with IsDroped defaulting to false.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Sprout : Item 
			{
				public LandedPlant landedPlant;

				public bool IsDroped = false;
			}
		}
	}
}
