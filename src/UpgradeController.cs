/*
 * Runs the upgrade page for four player modes, each with a level stored in GameDatas. Every frame
 * it rewrites the level and cost texts, hides a mode's button once its level reaches the last one,
 * slides each progress bar according to its level, and checks one achievement. The button handlers
 * spend GameDatas.totalCoinNum to raise a level, or open a buy-credit popup when the total is too
 * small. Magnet and double credit cost half of the table price that super and invisible modes pay.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UpgradeController : MonoBehaviour {
	public float minScrollContainerPos;
	public float maxScrollContainerPos;
	public RectTransform scrollContainer;
	public Canvas mainCanvas;
	//Prefab
	public GameObject buyCreditPrefab;
	//Upgrade buttons
	public GameObject superModeButton;	
	public Image superModeProgress;
	public GameObject invisibleModeButton;
	public Image invisibleModeProgress;
	public GameObject magnetButton;
	public Image magnentProgress;
	public GameObject doubleCreditButton;
	public Image doubleCreditProgress;
	//Level Text
	public Text superModeLevelText;
	public Text superModeLevelNumText;
	public Text invisibleLevelText;
	public Text invisibleLevelNumText;
	public Text doubleCreditLevelText;
	public Text doubleCreditLevelNumText;
	public Text magnetLevelText;
	public Text magnetLevelNumText;
	/// <summary>
	/// This is the number of levels, so levels run from 0 to 4. Because costs are read at the
	/// current level, upgradeCreditNums needs at least five entries.
	/// </summary>
	private int levelNum = 5;
	// Use this for initialization
	void Start () {
		// This replaces any canvas set in the inspector with GameManager's main canvas.
		mainCanvas = GameManager.instance.mainCanvas;
	}
	
	// Update is called once per frame
	void Update () {
		//Update UI
		//Update Credit Text
		superModeLevelText.text = GameDatas.shopSuperModeLevel.ToString();
		// The cost shown is the table entry at the current level, which is the price of the next
		// upgrade.
		superModeLevelNumText.text = GameDatas.upgradeCreditNums [GameDatas.shopSuperModeLevel].ToString ();
		invisibleLevelText.text = GameDatas.shopInvisibleModeLevel.ToString();
		invisibleLevelNumText.text = GameDatas.upgradeCreditNums [GameDatas.shopInvisibleModeLevel].ToString ();
		doubleCreditLevelText.text = GameDatas.shopDoubleCreditModeLevel.ToString();
		// Magnet and double credit show half the entry, matching what their handlers charge.
		// Integer division drops an odd remainder, so an entry of 1001 shows 500.
		doubleCreditLevelNumText.text = (GameDatas.upgradeCreditNums [GameDatas.shopDoubleCreditModeLevel] /2).ToString ();
		magnetLevelText.text = GameDatas.shopMagnetModeLevel.ToString();
		magnetLevelNumText.text = (GameDatas.upgradeCreditNums [GameDatas.shopMagnetModeLevel]/2).ToString ();

		// The button is hidden at level 4, which stops further presses and keeps the level at 4 or
		// below. Nothing here shows the button again.
		if (GameDatas.shopSuperModeLevel+1 == levelNum) {
			superModeButton.SetActive (false);
		}
		if (GameDatas.shopInvisibleModeLevel+1 == levelNum) {
			invisibleModeButton.SetActive (false);
		}
		if (GameDatas.shopDoubleCreditModeLevel+1 == levelNum) {
			doubleCreditButton.SetActive (false);
		}
		if (GameDatas.shopMagnetModeLevel+1 == levelNum) {
			magnetButton.SetActive (false);
		}
		// The bar slides left by its own width times (level/4 - 1). Level 0 puts it a full width
		// left, level 2 half a width left, and level 4 at 0, so more of the bar shows as the level
		// rises.
		float barPosX = superModeProgress.rectTransform.rect.width * (   ((float)GameDatas.shopSuperModeLevel)/(levelNum-1) -1f );
		superModeProgress.rectTransform.anchoredPosition = new Vector2(barPosX,0f);

		barPosX = invisibleModeProgress.rectTransform.rect.width * (   ((float)GameDatas.shopInvisibleModeLevel)/(levelNum-1) -1f );
		invisibleModeProgress.rectTransform.anchoredPosition = new Vector2(barPosX,0f);
		barPosX = doubleCreditProgress.rectTransform.rect.width * (   ((float)GameDatas.shopDoubleCreditModeLevel)/(levelNum-1) -1f );
		doubleCreditProgress.rectTransform.anchoredPosition = new Vector2(barPosX,0f);
		barPosX = magnentProgress.rectTransform.rect.width * (   ((float)GameDatas.shopMagnetModeLevel)/(levelNum-1) -1f );
		magnentProgress.rectTransform.anchoredPosition = new Vector2(barPosX,0f);
		// This fires when the four levels together exceed 2. Setting achievement6 to 1 stops it
		// from firing again on later frames.
		if (GameDatas.achievement6 == 0 && (GameDatas.shopSuperModeLevel +GameDatas.shopInvisibleModeLevel+GameDatas.shopDoubleCreditModeLevel+GameDatas.shopMagnetModeLevel) > 2) {
			GameDatas.achievement6 = 1;
			GameManager.ShowInfo("Beginner Skill achieved",true);
			GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement6Str);
		}
	}

	// Button Press Event
	public void OnUpgradeSuperModeDuration()
	{	
		// The check and the charge use the cost at the current level, and then the level rises, so
		// the next press is priced by the next entry.
		if (GameDatas.totalCoinNum >= GameDatas.upgradeCreditNums [GameDatas.shopSuperModeLevel]) {
			GameDatas.totalCoinNum -= GameDatas.upgradeCreditNums [GameDatas.shopSuperModeLevel];
			GameDatas.shopSuperModeLevel++;
		} else {
			//Show Popup
			ShowBuyCreditPopup ();
		}
	}
	public void OnUpgradeInvisibleDuration()
	{		
		if (GameDatas.totalCoinNum >= GameDatas.upgradeCreditNums [GameDatas.shopInvisibleModeLevel]) {
			GameDatas.totalCoinNum -= GameDatas.upgradeCreditNums [GameDatas.shopInvisibleModeLevel];
			GameDatas.shopInvisibleModeLevel++;
		} else {
			//Show Popup
			ShowBuyCreditPopup ();
		}
	}
	public void OnUpgradeMagnetDuration()
	{		
		// Both the check and the charge use half the table entry, by integer division.
		if (GameDatas.totalCoinNum >= GameDatas.upgradeCreditNums [GameDatas.shopMagnetModeLevel]/2) {
			GameDatas.totalCoinNum -= GameDatas.upgradeCreditNums [GameDatas.shopMagnetModeLevel]/2;
			GameDatas.shopMagnetModeLevel++;
		} else {
			//Show Popup
			ShowBuyCreditPopup ();
		}
		
	}
	public void OnUpgradeDoubleCreditDuration()
	{		
		if (GameDatas.totalCoinNum >= GameDatas.upgradeCreditNums [GameDatas.shopDoubleCreditModeLevel]/2) {
			GameDatas.totalCoinNum -= GameDatas.upgradeCreditNums [GameDatas.shopDoubleCreditModeLevel]/2;
			GameDatas.shopDoubleCreditModeLevel++;
		} else {
			//Show Popup
			ShowBuyCreditPopup ();
		}
		
	}
	private void ShowBuyCreditPopup ()
	{
		// SetParent with false keeps the popup's local layout under the main canvas instead of its
		// world position. The popup is then opened through its Popup component.
		GameObject buyCreditPopup = Instantiate(buyCreditPrefab);
		buyCreditPopup.SetActive(true);
		buyCreditPopup.transform.SetParent(GameManager.instance.mainCanvas.transform,false);
		Popup popup = buyCreditPopup.GetComponent<Popup>();
		popup.Open();
	}
}
