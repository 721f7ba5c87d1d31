/*
 * Item subtype whose IsDroped field defaults to true.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			public class NoUse : Item 
			{
				public bool IsDroped = true;
			}
		}
	}
}
