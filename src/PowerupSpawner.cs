/*
 * Lays a set of pickups as children of this object from a list of position offsets. The list comes
 * from this component's own array, from a chosen group in GameDatas, or from a random group there.
 * Each offset gets a prefab picked by a random roll, and that prefab is instantiated at this
 * object's position plus the offset. When the object is pooled and spawned again, the pickups left
 * from its last use are destroyed first.
 */
using UnityEngine;
using System;
using PathologicalGames;

public enum PowerUpPosGroupSelectMethod
{
	SelfGroup = 0,
	SpecficGroup = 1,
	UseRandom= 2
}
public enum PowerUpPosGroupType
{
	TripleCoin = 0,
	Zigzag1 = 1,
	Zigzag2 = 2,
	DoubleInTime = 3,
	Line = 4,
	Circle = 5,
	InAndOut = 6,
	CurvedLine = 7,
	Z = 8,
	ReverseZ = 9,
}

public class PowerupSpawner : MonoBehaviour {

	public PowerUpPosGroupSelectMethod powerUpPosGroupSelectMethod;
	public PowerUpPosGroupType powerUpPosGroupType;
	public Vector3[] powerUpPosGroup;
	public Vector3 offset = new Vector3 (0f, 4f, 0f);
	
	//spawn chances
	private const float magnetChance = 0.05f;
	

	// A pooled row is laid again: the pickups left from its last use go, and new ones are laid.
	void OnSpawned ()
	{
		foreach (Powerup leftOver in GetComponentsInChildren<Powerup> ())
			Destroy (leftOver.gameObject);
		SpawnPowerups ();
	}
	
	public void SpawnPowerups ()
	{
		Vector3[] targetPos = null;
		if (powerUpPosGroupSelectMethod == PowerUpPosGroupSelectMethod.SelfGroup) {
			targetPos = powerUpPosGroup;
		} else if (powerUpPosGroupSelectMethod == PowerUpPosGroupSelectMethod.SpecficGroup) {
			// An enum value past the end of the shared array falls back to group 0.
			if ((int)powerUpPosGroupType < GameDatas.instance.powerUpPosArray.Length) {
				targetPos = GameDatas.instance.powerUpPosArray [(int)powerUpPosGroupType].positions;
			} else {
				targetPos = GameDatas.instance.powerUpPosArray [0].positions;
			}
		} else if (powerUpPosGroupSelectMethod == PowerUpPosGroupSelectMethod.UseRandom) {
			// The integer Random.Range excludes its maximum, so the index runs from 0 to Length-1.
			int posGroupID = UnityEngine.Random.Range(0, GameDatas.instance.powerUpPosArray.Length);
			targetPos = GameDatas.instance.powerUpPosArray [posGroupID].positions;
		}
		
		for (int i = 0; i < targetPos.Length; i++) {			
			float randomPickup = UnityEngine.Random.value;			
			GameObject powerUpPrefab = null;
			
				// With magnetChance at 0.05, a roll below 0.05 picks prefab 2 and a roll from 0.05
				// up to 0.1 picks prefab 1. The remaining 90% of rolls pick prefab 0.
				if (randomPickup < magnetChance) {					
					powerUpPrefab = GameDatas.instance.powerUpPrefabs [2];
				} else if (randomPickup >= magnetChance && randomPickup < (magnetChance + magnetChance)) {
					powerUpPrefab = GameDatas.instance.powerUpPrefabs [1];
				} else {
					powerUpPrefab = GameDatas.instance.powerUpPrefabs [0];
				}
			GameObject powerUp = Instantiate (powerUpPrefab, this.transform.position + targetPos [i], Quaternion.identity);
			if (powerUp != null) {
				// Parenting makes the pickup move with this object and lets the next OnSpawned
				// find and clear it.
				powerUp.transform.parent = this.transform;
			}
		}
	}
}
