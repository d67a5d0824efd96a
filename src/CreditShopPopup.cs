/*
 * Runs the coin shop popup. A buy button turns off the popup's input, shows a dim background and
 * starts an Android in-app purchase for its product ID. BuySuccessfulyUpdate, BuyDeferredUpdate
 * and BuyFailedUpdate each turn input back on and hide the background. On success, the image for
 * the matching product also flies to the coin counter and is then reset. Start records each
 * image's starting position and registers the popup with GameManager, and OnDestroy unregisters
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CreditShopPopup : MonoBehaviour {

   public CanvasGroup shopPopup;//reference to self 
   public CanvasGroup alphaBackGround;
	public RectTransform stackCrystalsImage;
    /// <summary>
    /// Captured in Start and restored by resetCrystalsImagePos after each fly animation.
    /// </summary>
    private Vector2 stackCrystalsImageOriPos;
    public RectTransform sackCrystalsImage;
    private Vector2 sackCrystalsImageOriPos;
    public RectTransform boxCrystalsImage;
    private Vector2 boxCrystalsImageOriPos;
    public RectTransform crystalsNum;
	public Text totalCrystalNumText;

	// Use this for initialization
	void Start () {
		totalCrystalNumText.text = GameDatas.totalCoinNum.ToString();
        stackCrystalsImageOriPos = stackCrystalsImage.anchoredPosition;
        sackCrystalsImageOriPos = sackCrystalsImage.anchoredPosition;
        boxCrystalsImageOriPos = boxCrystalsImage.anchoredPosition;
        GameManager.RegisterCreditShopPopup(this);
    }

    // Update is called once per frame
    void Update () {
        // Rewritten every frame, so the label follows the coin total however it changes.
        totalCrystalNumText.text = GameDatas.totalCoinNum.ToString();

	}

    /// <summary>
    /// Used as the OnComplete callback of the fly tweens. It hides all three images and puts each
    /// back at its captured position and scale 1, whichever one moved, then refreshes the total and
    /// plays the coin sound.
    /// </summary>
    void resetCrystalsImagePos() {
        stackCrystalsImage.gameObject.SetActive(false);
        stackCrystalsImage.anchoredPosition = stackCrystalsImageOriPos;
        stackCrystalsImage.transform.localScale = Vector3.one;
        sackCrystalsImage.gameObject.SetActive(false);
        sackCrystalsImage.anchoredPosition = sackCrystalsImageOriPos;
        sackCrystalsImage.transform.localScale = Vector3.one;
        boxCrystalsImage.gameObject.SetActive(false);
        boxCrystalsImage.anchoredPosition = boxCrystalsImageOriPos;
        boxCrystalsImage.transform.localScale = Vector3.one;
        totalCrystalNumText.text = GameDatas.totalCoinNum.ToString();
        GameManager.PlaySoundFX("Pickup_Coins");
    }

	public void BuySuccessfulyUpdate(string ProductIdentifier){
		shopPopup.interactable=true;
		shopPopup.blocksRaycasts=true;
		alphaBackGround.alpha=0;

	    // A product ID that matches no case only unlocks the popup, with no animation.
	    switch(ProductIdentifier){
	
	       case "speeddasher.stackcoins":
           stackCrystalsImage.gameObject.SetActive(true);
           // Move and scale both last 1s, so the image reaches scale 0.3 as it arrives. The scale
           // tween runs first, so it has ended when the move's reset restores the scale.
            stackCrystalsImage.DOScale(Vector3.one * 0.3f, 1f);
           stackCrystalsImage.DOAnchorPos(crystalsNum.anchoredPosition, 1f).OnComplete(resetCrystalsImagePos);
                break;
	
		    case "speeddasher.sackcoins":
            sackCrystalsImage.gameObject.SetActive(true);
            sackCrystalsImage.DOScale(Vector3.one * 0.3f, 1f);
            sackCrystalsImage.DOAnchorPos(crystalsNum.anchoredPosition, 1f).OnComplete(resetCrystalsImagePos);
		        break;
	
		    case "speeddasher.boxcoins":
            boxCrystalsImage.gameObject.SetActive(true);
            boxCrystalsImage.DOScale(Vector3.one * 0.3f, 1f);
            boxCrystalsImage.DOAnchorPos(crystalsNum.anchoredPosition, 1f).OnComplete(resetCrystalsImagePos);
                break;
		}
	}
	
	public void BuyDeferredUpdate(){
		shopPopup.interactable=true;
		shopPopup.blocksRaycasts=true;
		alphaBackGround.alpha=0;
	}
	
	public void BuyFailedUpdate(){
		shopPopup.interactable=true;
		shopPopup.blocksRaycasts=true;
		alphaBackGround.alpha=0;
	}

	/// <summary>
	/// Turning off interactable and blocksRaycasts stops clicks on the popup until one of the three
	/// result methods turns them back on.
	/// </summary>
	public void StackCrystalsBuyPressed(){
		shopPopup.interactable=false;
		shopPopup.blocksRaycasts=false;
		alphaBackGround.alpha=1;
		AndroidIAP.purchase ("speeddasher.stackcoins");
	}

	public void SackCrystalsBuyPressed(){
		shopPopup.interactable=false;
		shopPopup.blocksRaycasts=false;
		alphaBackGround.alpha=1;
		AndroidIAP.purchase ("speeddasher.sackcoins");
	}

	public void BoxCrystalsBuyPressed(){
		shopPopup.interactable=false;
		shopPopup.blocksRaycasts=false;
		alphaBackGround.alpha=1;
		AndroidIAP.purchase ("speeddasher.boxcoins");
	}

	void OnDestroy(){
		GameManager.UnRegisterCreditShopPopup ();
	}
}
