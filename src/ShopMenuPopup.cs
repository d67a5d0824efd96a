/*
 * Drives the shop screen: four tab panels faded in and out with DOTween, a live crystal total, and
 * the purchase flow for three crystal packs. A buy button locks the popup, shows a dark backdrop
 * and calls AndroidIAP.purchase. The public Buy...Update methods unlock the popup again. On
 * success, the matching pack image shrinks and flies to the crystal counter, and when the flight
 * completes resetCrystalsImagePos hides the image and restores it. The popup registers itself with
 * GameManager in Start and unregisters in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShopMenuPopup : MonoBehaviour
{
	public CanvasGroup shopPopup;
	public CanvasGroup alphaBackGround;
	public CanvasGroup characterPanel;
	public CanvasGroup itemsPanel;
	public CanvasGroup upgradePanel;
	public CanvasGroup crystalsPanel;
	public GameObject characterModels;
	public RectTransform stackCrystalsImage;
	/// <summary>
	/// These hold the start-up anchored positions of the pack images. They are recorded in Start so
	/// that resetCrystalsImagePos can put each image back after it flies.
	/// </summary>
	private Vector2 stackCrystalsImageOriPos;
	public RectTransform sackCrystalsImage;
	private Vector2 sackCrystalsImageOriPos;
	public RectTransform boxCrystalsImage;
	private Vector2 boxCrystalsImageOriPos;
	
	public RectTransform crystalsNum;
	public Text totalCrystalNumText;
	void Start ()
	{
		totalCrystalNumText.text = GameDatas.totalCoinNum.ToString ();
		
		// Only the character tab starts visible. The other three start transparent, take no input
		// and do not block raycasts, so they don't catch clicks meant for the visible tab.
		characterPanel.alpha = 1f;
		itemsPanel.alpha = 0f;
		upgradePanel.alpha = 0f;
		crystalsPanel.alpha = 0f;
		
		itemsPanel.interactable = false;
		itemsPanel.blocksRaycasts = false;
		
		upgradePanel.interactable = false;
		upgradePanel.blocksRaycasts = false;
		
		crystalsPanel.interactable = false;
		crystalsPanel.blocksRaycasts = false;
		
		// The positions are read here, before any fly animation can have moved the images.
		stackCrystalsImageOriPos = stackCrystalsImage.anchoredPosition;
		sackCrystalsImageOriPos = sackCrystalsImage.anchoredPosition;
		boxCrystalsImageOriPos = boxCrystalsImage.anchoredPosition;
		
		GameManager.RegisterShopMenuPopup (this);
	}
	void Update ()
	{
		// The total is rewritten every frame, so changes made anywhere to GameDatas.totalCoinNum
		// show without an explicit refresh.
		totalCrystalNumText.text = GameDatas.totalCoinNum.ToString ();
	}
	public void CharacterButtonPressed (bool status)
	{
		// True fades the panel in over half a second; false fades it out. Input is switched on or
		// off at once rather than when the fade ends, and the character models are shown or hidden
		// together with the panel.
		if (status) {
			characterPanel.DOFade (1f, 0.5f);
			characterPanel.interactable = true;
			characterPanel.blocksRaycasts = true;	
			characterModels.SetActive(true);
		} else {
			characterPanel.DOFade (0f, 0.5f);
			characterPanel.interactable = false;
			characterPanel.blocksRaycasts = false;
			characterModels.SetActive(false);
		}
		
	}
	public void ItemsButtonPressed (bool status)
	{
		// This follows the same pattern as the character tab, with no models to toggle.
		if (status) {
			itemsPanel.DOFade (1f, 0.5f);
			itemsPanel.interactable = true;
			itemsPanel.blocksRaycasts = true;	
		} else {
			itemsPanel.DOFade (0f, 0.5f);
			itemsPanel.interactable = false;
			itemsPanel.blocksRaycasts = false;
		}
		
	}
	public void UpgradeButtonPressed (bool status)
	{
		if (status) {
			upgradePanel.DOFade (1f, 0.5f);
			upgradePanel.interactable = true;
			upgradePanel.blocksRaycasts = true;	
		} else {
			upgradePanel.DOFade (0f, 0.5f);
			upgradePanel.interactable = false;
			upgradePanel.blocksRaycasts = false;
		}
		
	}
	public void CrystalsButtonPressed (bool status)
	{
		if (status) {
			crystalsPanel.DOFade (1f, 0.5f);
			crystalsPanel.interactable = true;
			crystalsPanel.blocksRaycasts = true;	
		} else {
			crystalsPanel.DOFade (0f, 0.5f);
			crystalsPanel.interactable = false;
			crystalsPanel.blocksRaycasts = false;
		}
		
	}
	/// <summary>
	/// This is the OnComplete target of the pack fly animation. It hides the image, restores its
	/// start position and scale, refreshes the total and plays the coin sound.
	/// </summary>
	private void resetCrystalsImagePos ()
	{
		// All three images are reset whichever one flew, so one callback serves every pack.
		stackCrystalsImage.gameObject.SetActive (false);
		stackCrystalsImage.anchoredPosition = stackCrystalsImageOriPos;
		stackCrystalsImage.transform.localScale = Vector3.one;
		sackCrystalsImage.gameObject.SetActive (false);
		sackCrystalsImage.anchoredPosition = sackCrystalsImageOriPos;
		sackCrystalsImage.transform.localScale = Vector3.one;
		boxCrystalsImage.gameObject.SetActive (false);
		boxCrystalsImage.anchoredPosition = boxCrystalsImageOriPos;
		boxCrystalsImage.transform.localScale = Vector3.one;
		totalCrystalNumText.text = GameDatas.totalCoinNum.ToString ();
		GameManager.PlaySoundFX ("Pickup_Coins");
	}
	public void BuySuccessfulyUpdate (string ProductIdentifier)
	{
		// This undoes the lock set by the buy buttons. An identifier that matches none of the
		// three packs only unlocks the popup and plays no animation.
		shopPopup.interactable = true;
		shopPopup.blocksRaycasts = true;
		alphaBackGround.alpha = 0f;
		switch (ProductIdentifier) {
				case "speeddasher.stackcoins":
						stackCrystalsImage.gameObject.SetActive (true);
						// Over one second the image scales to 0.3 and moves to the counter's
						// anchored position. Only the move's completion triggers the reset.
						stackCrystalsImage.DOScale (Vector3.one * 0.3f, 1f);
						stackCrystalsImage.DOAnchorPos (crystalsNum.anchoredPosition, 1f).OnComplete (resetCrystalsImagePos);
						break;
				case "speeddasher.sackcoins":
						sackCrystalsImage.gameObject.SetActive (true);
						sackCrystalsImage.DOScale (Vector3.one * 0.3f, 1f);
						sackCrystalsImage.DOAnchorPos (crystalsNum.anchoredPosition, 1f).OnComplete (resetCrystalsImagePos);
						break;
				case "speeddasher.boxcoins":
						boxCrystalsImage.gameObject.SetActive (true);
						boxCrystalsImage.DOScale (Vector3.one * 0.3f, 1f);
						boxCrystalsImage.DOAnchorPos (crystalsNum.anchoredPosition, 1f).OnComplete (resetCrystalsImagePos);
						break;
				}
	}
	public void BuyDeferredUpdate ()
	{
		// Deferred and failed results both just unlock the popup and hide the backdrop, with no
		// animation.
		shopPopup.interactable = true;
		shopPopup.blocksRaycasts = true;
		alphaBackGround.alpha = 0f;
	}
	public void BuyFailedUpdate ()
	{
		shopPopup.interactable = true;
		shopPopup.blocksRaycasts = true;
		alphaBackGround.alpha = 0f;
	}
	public void StackCrystalsBuyPressed ()
	{
		// Input stays blocked and the backdrop stays visible until one of the Buy...Update methods
		// is called.
		shopPopup.interactable = false;
		shopPopup.blocksRaycasts = false;
		alphaBackGround.alpha = 1f;
		AndroidIAP.purchase ("speeddasher.stackcoins");
	}
	public void SackCrystalsBuyPressed ()
	{
		shopPopup.interactable = false;
		shopPopup.blocksRaycasts = false;
		alphaBackGround.alpha = 1f;
		AndroidIAP.purchase ("speeddasher.sackcoins");
	}
	public void BoxCrystalsBuyPressed ()
	{
		shopPopup.interactable = false;
		shopPopup.blocksRaycasts = false;
		alphaBackGround.alpha = 1f;
		
		AndroidIAP.purchase ("speeddasher.boxcoins");

	}
	void OnDestroy ()
	{
		// This undoes the registration made in Start.
		GameManager.UnRegisterShopMenuPopup ();
	}
}
