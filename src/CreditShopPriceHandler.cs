/*
 * Fills the three coin-pack price labels once from the GameDatas price strings at start, so later
 * changes to those strings are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditShopPriceHandler : MonoBehaviour {

	public Text stackPriceText;
	public Text sackPriceText;
	public Text boxPriceText;

	// Use this for initialization
	void Start () {
        stackPriceText.text = GameDatas.stackCoinPrice;
		sackPriceText.text = GameDatas.sackCoinPrice;
		boxPriceText.text = GameDatas.boxCoinPrice;
	}



}
