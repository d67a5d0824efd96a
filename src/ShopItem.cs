/// <summary>
/// Base of the items the shop sells. Apply does what the item gives; a plain item gives nothing.
/// </summary>
[System.Serializable]
public class ShopItem {

	public virtual void Apply ()
	{
	}
}
