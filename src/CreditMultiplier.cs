/*
 * A shop item that, when applied, sets the game's credit multiplier to its configured factor.
 */
using UnityEngine;
using PathologicalGames;

public class CreditMultiplier : ShopItem {

	[Tooltip ("The factor to increase the value of collected credits by")]
	public float creditMultiplier = 2f;

	public override void Apply ()
	{		
		GameManager.SetCreditMultiplier (creditMultiplier);
	}
}
