/*
 * Consumable item that can be used only when one of its restores would have an effect.
 */
using UnityEngine;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			[System.Serializable]
			public class Provision : Item 
			{
				public int HealthRecovery = 0;
				public int HungryRecovery = 0;

				public bool AviableToUse
				{
					get
					{
						if(HealthRecovery > 0)
						{
							// && binds tighter than ||, so a healing item is usable when health is
							// below 100, or when it also feeds and hunger is below 100.
							return PlayerStats.Instance.Health < 100 || HungryRecovery > 0 && PlayerStats.Instance.Hunger < 100;
						}
						else if(HungryRecovery > 0)
						{
							return PlayerStats.Instance.Hunger < 100;
						}

						return false;
					}
				}
			}
		}
	}
}
