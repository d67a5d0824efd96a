/*
 * Runs the power-up shop panel. Start writes the fixed prices once, and Update rewrites the owned
 * counts every frame, so purchases appear immediately. Each buy method spends
 * GameDatas.totalCoinNum to add one item. When coins fall short, a buy-credit popup opens on the
 * main canvas instead.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class ItemsPanelController : MonoBehaviour {
    public float minScrollContainerPos;
    public float maxScrollContainerPos;
    public RectTransform 		scrollContainer;
	public Canvas 				mainCanvas;
    public GameObject buyCreditPrefab;

    public Text superModeNumText;
    public Text superModePriceText;
    public Text invisibleModeNumText;
    public Text invisibleModePriceText;
    public Text doubleCreditModeNumText;
    public Text doubleCreditModePriceText;
    public Text magnetModeNumText;
    public Text magnetModePriceText;

	void Start () {
        // Replaces any canvas assigned in the Inspector with GameManager's main canvas.
        mainCanvas = GameManager.instance.mainCanvas;
        superModePriceText.text = GameDatas.superModePrice.ToString();
        invisibleModePriceText.text = GameDatas.invisibleModePrice.ToString();
        doubleCreditModePriceText.text = GameDatas.doubleCreditModePrice.ToString();
        magnetModePriceText.text = GameDatas.magnetModePrice.ToString();
	}

    void Update () {
        superModeNumText.text = GameDatas.shopSuperModeNum.ToString();
        invisibleModeNumText.text = GameDatas.shopInvisibleModeNum.ToString();
        doubleCreditModeNumText.text = GameDatas.shopDoubleCreditModeNum.ToString();
        magnetModeNumText.text = GameDatas.shopMagnetModeNum.ToString();
    }

    /// <summary>
    /// Buys one super mode when the coins cover the price and fewer than 99 are held; for example,
    /// 500 coins at price 200 leaves 300 and adds one item. At the 99 cap the press does nothing,
    /// and no popup appears, because the popup depends only on lacking coins. The other three buy
    /// methods follow the same rules.
    /// </summary>
    public void OnBuySuperMode(){
        if(GameDatas.totalCoinNum >= GameDatas.superModePrice){
            if(GameDatas.shopSuperModeNum < 99){
                
                GameDatas.totalCoinNum -= GameDatas.superModePrice;
                GameDatas.shopSuperModeNum++;
            }
        }else{
            ShowBuyCreditPopup();
        }
    }

    public void OnBuyInvisibleMode(){
        if(GameDatas.totalCoinNum >= GameDatas.invisibleModePrice){
            if(GameDatas.shopInvisibleModeNum < 99){
                GameDatas.totalCoinNum -= GameDatas.invisibleModePrice;
                GameDatas.shopInvisibleModeNum++;
            }
        }else{
            ShowBuyCreditPopup();
        }
    }

    public void OnBuyDoubleCreditMode(){
        if(GameDatas.totalCoinNum >= GameDatas.doubleCreditModePrice){
            if(GameDatas.shopDoubleCreditModeNum < 99){
                GameDatas.totalCoinNum -= GameDatas.doubleCreditModePrice;
                GameDatas.shopDoubleCreditModeNum++;
            }
        }else{
            ShowBuyCreditPopup();
        }
    }

    public void OnBuyMagnetMode(){
        if(GameDatas.totalCoinNum >= GameDatas.magnetModePrice){
            if(GameDatas.shopMagnetModeNum < 99){
                GameDatas.totalCoinNum -= GameDatas.magnetModePrice;
                GameDatas.shopMagnetModeNum++;
            }
        }else{
            ShowBuyCreditPopup();
        }
    }

    /// <summary>
    /// Creates a new popup on every call and parents it to the main canvas with worldPositionStays
    /// false, so its prefab layout is kept in canvas space. It is then opened through its Popup
    /// component.
    /// </summary>
    void ShowBuyCreditPopup(){
        GameObject popup = Instantiate(buyCreditPrefab);
        popup.SetActive(true);
        popup.transform.SetParent(GameManager.instance.mainCanvas.transform, false);
        popup.GetComponent<Popup>().Open();
    }
}
