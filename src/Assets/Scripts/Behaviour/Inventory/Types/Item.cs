/*
 * Base inventory item component that holds an icon, ID, state and cost, and makes its renderer
 * material pulse between two colors while the GameManager's transform is within 10 units. Copy
 * returns a shallow clone. StateActualy and IsDroped branch on the runtime subtype.
 */
using UnityEngine;
using System.Collections;
using NuclearSunset.Behaviour.Inventory.Types;

namespace NuclearSunset.Behaviour
{
	namespace Inventory
	{
		namespace Types
		{
			[System.Serializable]
			public class Item : MyBehaviour
			{
				const float distanceToPlayerForShining = 10f;

				public Sprite Icon;
				public string ID = "new_item";
				public float State = 1;
				public int Cost;

				Material itemMaterial;
				Color shiningColorMin = new Color (0.898f, 0.85f, 0.698f, 1);
				Color shiningColorMax = new Color (0.56f, 0.56f, 0.56f, 1);

				void Start()
				{
					// Each pass overwrites itemMaterial, so only the last renderer's material is
					// tinted. The coroutine starts only if at least one child renderer exists.
					foreach (var nowRenderer in GetComponentsInChildren<Renderer>())
					{
						itemMaterial = nowRenderer.material;
					}
					if (itemMaterial != null)
						StartCoroutine(CoroutineShining());
				}
				
				public Item Copy
				{
					// MemberwiseClone is shallow, so reference fields such as Icon and
					// itemMaterial are shared with the source.
					get{ return (Item)MemberwiseClone(); }
				}

				public bool StateActualy
				{
					get
					{
						if(this is Weapon)
						{
							return true;
						}
						if(this is Outfit)
						{
							return true;
						}

						return false;
					}
				}

				public bool IsDroped
				{
					get
					{
						// Sprout and NoUse declare IsDroped fields that hide this property, so the
						// cast reads those fields. Every other item reports true.
						if(this is Sprout)
						{
							return (this as Sprout).IsDroped;
						}
						if(this is NoUse)
						{
							return (this as NoUse).IsDroped;
						}

						return true;
					}
				}

				IEnumerator CoroutineShining()
				{
					bool increase = true;
					float colorFactor = 0;
					while (true)
					{
						if (Vector3.Distance(cacheTransform.position, GameManager.Instance.cacheTransform.position) <= distanceToPlayerForShining)
						{
							// The factor moves at one unit per second of scaled time and bounces
							// between 0 and 1: after about one second it clamps at 1 and starts
							// falling. It advances only while in range.
							colorFactor += increase? Time.deltaTime : -Time.deltaTime;
							
							if(colorFactor > 1)
							{
								colorFactor = 1;
								increase = false;
							}
							if(colorFactor < 0)
							{
								colorFactor = 0;
								increase = true;
							}

							itemMaterial.color = Color.Lerp (shiningColorMin, shiningColorMax, colorFactor);
						}
						
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
	}
}
