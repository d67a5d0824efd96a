/*
 * A serializable shop item carrying a name, a content string and a sprite.
 */
using UnityEngine;

[System.Serializable]
public class PowerUpItem : ShopItem {
	public string powerUpName;
	public string propContentStr;
	public Sprite imageObj;
}
