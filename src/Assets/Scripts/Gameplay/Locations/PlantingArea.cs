/*
 * Tracks plants placed inside this trigger area and whether the player is standing in it.
 * PlantSupport checks the spot one unit below the player for spacing against existing plants.
 * LandingPlant spawns a sprout's planted prefab at that same spot, and CollectPlant removes it
 * from tracking. The trigger callbacks keep InLandingZone and the UI icon in sync with the
 * player's presence.
 */
using NuclearSunset.Behaviour;
using NuclearSunset.Behaviour.Inventory.Types;
using UnityEngine;

public class PlantingArea : MyBehaviour
{

	private const float minDistanceBetweenPlants = 1.5f;

	private Transform playerTransform;

	private System.Collections.Generic.List<LandedPlant> landedPlants = new System.Collections.Generic.List<LandedPlant>();

	public static PlantingArea Instance { get; private set; }
	public bool InLandingZone { get; private set; }

	void Awake()
	{
		InLandingZone = false;
		Instance = this;
	}

	private void Start()
	{
		// The player is taken to be the parent of GameManager's transform, and the trigger checks
		// compare against that same object.
		playerTransform = GameManager.Instance.cacheTransform.parent;
	}

	public bool PlantSupport()
	{
		Vector3 landingPosition = playerTransform.position;
		// Both placement and the spacing check use the point one unit below the player.
		landingPosition.y--;
		foreach (var item in landedPlants)
		{
			// Any tracked plant closer than 1.5 units rejects the spot. For example, a plant 1.2
			// units away returns false, while one 1.5 units away passes.
			if (Vector3.Distance(item.cacheTransform.position, landingPosition) < minDistanceBetweenPlants)
			{
				return false;
			}
		}

		return true;
	}

	public void LandingPlant(Sprout plant)
	{
		var currentPlant = Instantiate(plant.landedPlant);
		currentPlant.Planting();
		// Copies the prefab's name, which drops the "(Clone)" suffix Unity adds on Instantiate.
		currentPlant.name = plant.landedPlant.name;
		// Parenting to this area keeps spawned plants grouped under it.
		currentPlant.cacheTransform.SetParent(cacheTransform);

		Vector3 landingPosition = playerTransform.position;
		landingPosition.y--;
		currentPlant.cacheTransform.position = landingPosition;

		landedPlants.Add(currentPlant);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.transform == GameManager.Instance.cacheTransform.parent)
		{
			InLandingZone = true;
			GameUIManager.Instance.LandedZoneIcon = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.transform == GameManager.Instance.cacheTransform.parent)
		{
			InLandingZone = false;
			GameUIManager.Instance.LandedZoneIcon = false;
		}
	}

	public void CollectPlant(LandedPlant plant)
	{
		// Removing the plant before Collect keeps PlantSupport from counting it as an obstacle
		// afterwards.
		landedPlants.Remove(plant);
		plant.Collect();
	}
}
