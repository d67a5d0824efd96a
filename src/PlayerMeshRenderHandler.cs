/*
 * Swaps the player renderer's shared material between a stored normal material and any given one.
 */
using UnityEngine;

public class PlayerMeshRenderHandler : MonoBehaviour {

	public Renderer renderer;
	public Material normalMat;
	public void SetNormalMat()
	{
		renderer.sharedMaterial = normalMat;
	}
	public void SetNewMat (Material newMat)
	{
		renderer.sharedMaterial = newMat;
	}
}
