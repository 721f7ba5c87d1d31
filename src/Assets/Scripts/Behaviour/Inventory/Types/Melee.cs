/*
 * Weapon subtype that declares no members of its own.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class Melee : Weapon 
			{
				
			}
		}
	}
}
