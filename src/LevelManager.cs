using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// Lays the level out of the scene's pieces and moves it past the character, which stays at the
/// origin: while the game is playing every piece moves back by the character's speed and aside by
/// its steer, and the distance flown grows.
/// </summary>
public class LevelManager : MonoBehaviour
{
	[Tooltip("The pieces to lay, spawned from the \"Obstacles\" pool")]
	public GameObject[] piecePrefabs;

	public float blockLength = 64f;
	[Tooltip("Blocks are laid ahead of the character up to this distance")]
	public float viewDistance = 320f;
	[Tooltip("Pieces are laid at random x across this width, centred on the character")]
	public float fieldWidth = 48f;
	public int piecesPerBlock = 4;
	[Tooltip("A run's first block starts this far ahead, clear of the fly-in")]
	public float firstBlockDistance = 256f;
	[Tooltip("Pieces this far behind the character go back to the pool")]
	public float despawnDistance = 32f;
	[Tooltip("The character's speed level rises by one each time this distance is flown")]
	public float speedLevelDistance = 1000f;
	public int mainMenuPieceNum = 3;

	private float totalDistance;
	// Where the next block starts, ahead of the character; it comes closer as the level moves.
	private float nextBlockZ;
	private List<Transform> pieces = new List<Transform>();

	public float TotalDistance
	{
		get { return totalDistance; }
	}

	/// <summary>
	/// Sends every piece back to the pool and the distance back to 0.
	/// </summary>
	public void Reset ()
	{
		for (int i = 0; i < pieces.Count; i++)
		{
			if (IsLaid(pieces[i]))
			{
				PoolManager.Pools["Obstacles"].Despawn(pieces[i]);
			}
		}
		pieces.Clear();
		totalDistance = 0;
		nextBlockZ = firstBlockDistance;
	}

	/// <summary>
	/// Lays the few pieces seen in front of the camera behind the main menu; they stand still.
	/// </summary>
	public void BuildMainMenuBlocks ()
	{
		for (int i = 0; i < mainMenuPieceNum; i++)
		{
			LayPiece((Random.value - 0.5f) * fieldWidth / 2, 24f + i * 20f + Random.value * 10f);
		}
	}

	public void StartGame ()
	{
		Reset();
		LayBlocks();
	}

	public void RestartGame ()
	{
		Reset();
		StartGame();
	}

	void Update ()
	{
		if (GameManager.CurrentState != GameManager.GameState.Playing)
			return;

		PlayerControl player = GameManager.Player;
		float forward = player.Speed * Time.deltaTime;
		Vector3 move = new Vector3(-player.Steer * Time.deltaTime, 0f, -forward);

		totalDistance += forward;
		nextBlockZ -= forward;

		for (int i = pieces.Count - 1; i >= 0; i--)
		{
			Transform piece = pieces[i];
			// A piece smashed by the character is already back in the pool.
			if (!IsLaid(piece))
			{
				pieces.RemoveAt(i);
				continue;
			}
			piece.position += move;
			if (piece.position.z < -despawnDistance)
			{
				PoolManager.Pools["Obstacles"].Despawn(piece);
				pieces.RemoveAt(i);
			}
		}

		// Example: with 1000 per level, level 1 starts at 1000 and level 2 at 2000.
		if (player.speedLevel < player.maxSpeedLevel && totalDistance >= (player.speedLevel + 1) * speedLevelDistance)
		{
			player.speedLevel++;
		}

		LayBlocks();
	}

	// Lays blocks until the view distance is filled; each block's pieces are spread along it.
	void LayBlocks ()
	{
		while (nextBlockZ < viewDistance)
		{
			for (int i = 0; i < piecesPerBlock; i++)
			{
				float z = nextBlockZ + (i + Random.value) * blockLength / piecesPerBlock;
				LayPiece((Random.value - 0.5f) * fieldWidth, z);
			}
			nextBlockZ += blockLength;
		}
	}

	// Spawns a random piece at (x, the prefab's own height, z) with the prefab's own rotation.
	void LayPiece (float x, float z)
	{
		if (piecePrefabs == null || piecePrefabs.Length == 0)
			return;

		GameObject prefab = piecePrefabs[Random.Range(0, piecePrefabs.Length)];
		Vector3 pos = new Vector3(x, prefab.transform.position.y, z);
		Transform piece = PoolManager.Pools["Obstacles"].Spawn(prefab, pos, prefab.transform.rotation);
		if (piece != null)
		{
			pieces.Remove(piece);
			pieces.Add(piece);
		}
	}

	static bool IsLaid (Transform piece)
	{
		return piece != null && piece.gameObject.activeSelf;
	}
}
