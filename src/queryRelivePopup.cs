/*
 * The popup offered when the player dies, giving three choices: revive by paying crystals, revive
 * after watching a rewarded ad, or cancel into game over. The crystal price is 2000 times one more
 * than the revives already bought, so the first costs 2000 and the second 4000. The ad button
 * shows only when an ad is ready and the player has not used the ad revive yet.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using PathologicalGames;
public class queryRelivePopup : MonoBehaviour {
	public Popup currentPopup;
	public GameObject buyCreditPrefab;
	public Canvas mainCanvas;
	public GameObject rewardAdsButton;
	public Text neededCoinsNum;
	// Use this for initialization
	void Start () {
		if (Advertisement.IsReady("rewardedVideo") && false == GameManager.Player.hasUseAdsForRelive) {
			rewardAdsButton.SetActive(true);
		} else {
			rewardAdsButton.SetActive(false);
		}
		neededCoinsNum.text = ((GameManager.Player.currentReliveCounter+1) * 2000).ToString();
		// This completes every running DOTween tween at once, then sets the lives bar to 0.
		DOTween.CompleteAll(true);
		GameManager.instance.HudScreen.SetLivesBarStatus (0);
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void OnCancelPressed ()
	{		
		GameManager.OnGameOver ();
	}	
	public void OnReliveWithCreditPressed ()
	{		
		if (GameDatas.totalCoinNum >= (GameManager.Player.currentReliveCounter+1) * 2000) {
			GameDatas.totalCoinNum -= (GameManager.Player.currentReliveCounter +1) *2000;
			// Raising the counter raises the price of the next paid revive.
			GameManager.Player.currentReliveCounter++;
			currentPopup.Close();
			GameManager.RelifeGame();
		} else {
			ShowBuyCreditPopup ();
		}	
	}	
	public void OnReliveWithAdsPressed ()
	{		
		if (Advertisement.IsReady("rewardedVideo")) {
			// The flag is set before the ad plays, so a skipped or failed ad still uses up the ad
			// revive.
			GameManager.Player.hasUseAdsForRelive = true;
			var options = new ShowOptions {resultCallback = HandleShowResult};
			Advertisement.Show("rewardedVideo", options);
		}
	}
	void HandleShowResult (ShowResult result)
	{
		// Only a finished ad revives the player; skipped and failed results leave the popup open.
		// An ad revive does not change the paid revive price.
		switch (result) {
		case ShowResult.Finished:
				currentPopup.Close();
				GameManager.RelifeGame();
				break;
		case ShowResult.Skipped:
				break;
		case ShowResult.Failed:
				break;
		}
	}
	private void ShowBuyCreditPopup ()
	{
		GameObject buyCreditPopup = Instantiate(buyCreditPrefab);
		buyCreditPopup.SetActive(true);
		buyCreditPopup.transform.SetParent(GameManager.instance.mainCanvas.transform,false);
		Popup popup = buyCreditPopup.GetComponent<Popup>();
		popup.Open();
	}
}
