using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AIDeploymentPhaseLogic {
	public static IEnumerator CoroutineDeployHiddenArmy(List<PlayerArmyUnit> deployableUnits, IEnumerable<HexController> deployableHexes, Faction faction, int playerId, int deploymentMax, float[] unitWeights) {
		// Units are parked far above the board until they are placed, then hidden.
		Vector3 v3Hidden = new Vector3(0, 1000, 0);
		// A copy is used because UpdateWeightedBucket changes the weights in place each round.
		float[] weightedBucket = new float[unitWeights.Length];
		unitWeights.CopyTo(weightedBucket, 0);
		PlayerController player = GameController.Instance.GetPlayerForID(playerId);

		List<HexController> sortedDeployableHexes = new List<HexController>(deployableHexes);
		SortDeployableHexes(sortedDeployableHexes, playerId);
		yield return null;

		int unitEndIndex = -1;
		int unitStartIndex = GetFactionUnitBounds(faction, out unitEndIndex);
		int remainingDeploymentPoints = deploymentMax;
		int randIndex = -1;
		UnitData.UnitType newUnitType = UnitData.UnitType.Invalid;
		UnitController newUnit = null;
		int indexDeployedAt = -1;
		string prefabPath = null;
		ResourceRequest request = null;
		GameObject resourcePrefab = null;

		// Ends when no hexes remain or no unit cost fits the remaining points.
		while (CanDeploy(deployableUnits, sortedDeployableHexes, remainingDeploymentPoints)) {
			UpdateWeightedBucket(deployableUnits, remainingDeploymentPoints, weightedBucket);
			randIndex = GetRandWeightedIndex(weightedBucket);
			// A bucket index is offset into the faction's range of unit types. For Cradle, index 2
			// gives type 102.
			newUnitType = (UnitData.UnitType)(randIndex + unitStartIndex);
			prefabPath = UnitController.GetUnitPrefabResourcePath(newUnitType);

			request = Resources.LoadAsync<GameObject>(prefabPath);
			yield return request;

			resourcePrefab = request.asset as GameObject;
			newUnit = UnitController.CreateUnit(resourcePrefab, playerId);
			newUnit.transform.position = v3Hidden;
			// Points are spent even if the unit later fails to find a hex and is removed.
			remainingDeploymentPoints -= PlayerController.GetCostOfUnitType(newUnitType, deployableUnits);

			indexDeployedAt = -1;
			for (int i = 0; i < sortedDeployableHexes.Count; i++) {
				if (PhaseDeployment.CanUnitDeployOnHex(newUnit, sortedDeployableHexes[i])) {
					newUnit.Initialize(sortedDeployableHexes[i], playerId);
					indexDeployedAt = i;
					break;
				}
			}

			if (indexDeployedAt <= -1) {
				DebugBehaviour.LogWarning("Unable to deploy: " + newUnit + " Removing from play...");
				newUnit.RemoveFromPlay();
			}
			else {
				// The used hex is removed so no two units deploy onto the same hex.
				sortedDeployableHexes.RemoveAt(indexDeployedAt);
			}
			newUnit.gameObject.name = PhaseDeployment.GenerateUnitGameObjectName(newUnit.UnitData.UnitID);
			newUnit.gameObject.SetActive(false);
			newUnit.AddSpawnEffect(EffectFactory.Create(EffectType.UthukSummon, newUnit.transform.position, faction), player.Data.TintColor);
			yield return null;
		}
	}

	static bool CanDeploy(List<PlayerArmyUnit> deployableUnits, List<HexController> deployableHexes, int remainingDeploymentPoints) {
		if (deployableHexes.Count <= 0) {
			return false;
		}

		// Any single unit cost that fits the remaining points allows another deployment.
		for (int i = deployableUnits.Count - 1; i >= 0; i--) {
			if (deployableUnits[i].Cost <= remainingDeploymentPoints) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets all of the index of Uthuks in the UnitData.UnitType enum
	/// </summary>
	/// <param name="faction">Use to determine which range to operate on</param>
	/// <param name="endingIndex">The final index of the units associated with the faction</param>
	/// <returns>Starting index of the units associated with the faction</returns>
	static int GetFactionUnitBounds(Faction faction, out int endingIndex) {
		endingIndex = faction == Faction.Daqan ? 104 : 204;
		return faction == Faction.Daqan ? 100 : 200;
	}

	/// <summary>
	/// Updates a random bucket list without touching any of the buckets which
	/// would be weighted towards unit types which can't be deployed with regards to remainingPoints
	/// 
	/// Example Input and Output
	/// {0.2f, 0.1f, 0.2f, 0.4f, 0.1f}  remainingDeploymentPoints = 30
	/// {0.2f, 0.1f, 0.2f, 0, 0}		The ultimate results of the hypothetical unit values of [20, 25, 30, 35, 40]
	/// {0.4, 0.2, 0.4, 0, 0}	Each un-zeroed value is divided by (1 - (0.4f + 0.1))
	/// </summary>
	/// <param name="deployableUnits">The troops which can be deployed</param>
	/// <param name="weightedBucket">The collection of weights with each value of the array being a unit. Higher values == more likely to be chose by buckets approach </param>
	static void UpdateWeightedBucket(List<PlayerArmyUnit> deployableUnits, int remainingPoints, float[] weightedBucket) {
		int minIndexCanDeploy = weightedBucket.Length;
		for (int i = 0; i < deployableUnits.Count; i++) {
			if (deployableUnits[i].Cost > remainingPoints) {
				minIndexCanDeploy = i;
				break;
			}
		}
		if (minIndexCanDeploy == 0) {
			DebugBehaviour.LogWarning("Trying to update deployment buckets when we can't deploy any units");
			return;
		}
		if (minIndexCanDeploy >= weightedBucket.Length) {
			return;
		}
		float zeroedTotal = 0f;
		for (int i = minIndexCanDeploy; i < weightedBucket.Length; i++) {
			zeroedTotal += weightedBucket[i];
			weightedBucket[i] = 0f;
		}
		// At this point we have a bucket where the percent chance for each index isn't quite
		// what it should be because it hasn't been scaled based on which weights have been set to 0
		for (int i = 0; i < minIndexCanDeploy; i++) {
			// Divides by 1 minus the zeroed total so the kept weights add back up to 1. If the
			// zeroed total were 1, this would divide by zero.
			weightedBucket[i] = weightedBucket[i] / (1.0f - zeroedTotal);
		}
	}

	static int GetRandWeightedIndex(float[] weightedBuckets) {
		float randValue = FENVIBEXRandom.Random(0f, 1.0f);
		float totalValue = 0f;
		for (int i = 0; i < weightedBuckets.Length; i++) {
			totalValue += weightedBuckets[i];
			// Returns the first bucket whose running total reaches the roll. Zero-weight buckets
			// cannot be chosen unless the total falls short.
			if (randValue <= totalValue) {
				return i;
			}
		}
		DebugBehaviour.LogWarning("Unable to determine unit index");
		return 0;
	}

	static string GetBucketString(float[] weightedBucket) {
		StringBuilder bucketBuffer = new StringBuilder("[");
		for (int i = 0; i < weightedBucket.Length; i++) {
			bucketBuffer.Append("{" + weightedBucket[i] + "}, ");
		}
		bucketBuffer.Remove(bucketBuffer.Length - 2, 2);
		bucketBuffer.Append("]");
		return bucketBuffer.ToString();
	}

	static void SortDeployableHexes(List<HexController> deployableHexes, int playerId) {
		if (deployableHexes == null) {
			return;
		}

		float aScore = float.MinValue;
		float bScore = float.MinValue;

		// Ascending by weight, so the lowest-weighted hex comes first and is tried first when
		// placing units.
		deployableHexes.Sort((a, b) => {
			aScore = AIBaseLogic.GetHexWeightForPlayer(a, playerId);
			bScore = AIBaseLogic.GetHexWeightForPlayer(b, playerId);
			return aScore.CompareTo(bScore);
		});
	}
}
