using UnityEngine;

/// <summary>
/// One preset of pickup offsets, relative to the PowerupSpawner that lays them.
/// </summary>
[System.Serializable]
public class PowerUpPosGroup {
	public Vector3[] positions;

	public PowerUpPosGroup ()
	{
	}

	public PowerUpPosGroup (params Vector3[] positions)
	{
		this.positions = positions;
	}
}
