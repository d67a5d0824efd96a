/*
 * Drives the character selection screen, where a horizontal row of five items each highlights one
 * character. Each OnClickCharacter handler resets the previously highlighted item and hides its
 * model. It then enlarges the chosen item to 1.2 over 0.3 seconds, shows the chosen model and
 * refreshes the panel. currentSelectedID is the state all handlers share, and it indexes both
 * scrollItems and characterObjs, so those arrays must line up and hold at least five entries.
 * OnButtonPressed buys or equips the highlighted character using the static GameDatas coin total
 * and purchase flags. UpdateUIStatus then redraws the name, description, price and status badges
 * from that same data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterScrollController : MonoBehaviour {


   /// <summary>
   /// For the highlighted character, UpdateUIStatus shows at most one of these three objects:
   /// selected means in use, select means owned, and price info means not owned.
   /// </summary>
   public GameObject priceInfoObj;
   public GameObject selectedStatusObj;
   public GameObject selectStatusObj;
   public Text priceInfoText;
   /// <summary>
   /// Replaced in Start by the GameManager's canvas, so a value set in the inspector does not last.
   /// </summary>
   public Canvas mainCanvas;
   public GameObject buyCreditPrefab;
   public Text nameText;
   public Text infoText;
   /// <summary>
   /// UpdateUIStatus sets a per-character term on these two for the name and description.
   /// </summary>
   public I2.Loc.Localize nameTextLoc;
   public I2.Loc.Localize infotextLoc;
   public GameObject buyButton;

   /// <summary>
   /// Parallel arrays indexed by currentSelectedID from 0 to 4, where entry i of each belongs to
   /// the same character.
   /// </summary>
   public RectTransform[] scrollItems;
   public GameObject[] characterObjs;

   public RectTransform scrollContainer;


   public int minScrollContainerPos;
   public int maxScrollContainerPos;

   //scroll item setting
   public Vector2 centerPos;
   //index of scroll item which in the center after drag release
   public int centerItemIndex;
   //distance between two scroll item
   public float scrollItemDistance;

   //when distance between touch position and center item's position lower that this value
   public float selectDistance;

   private bool isDraging;

   /// <summary>
   /// Index of the character highlighted in the row, from 0 to 4. It is separate from
   /// GameDatas.activePlayerID, which is the character actually in use.
   /// </summary>
   private int currentSelectedID;

   private bool moveToTarget;
   /// <summary>
   /// Per-character badges in the row: UpdatePurchaseUI drives the PurchasedStatus objects and
   /// UpdateSelectUI drives the SelectStatus objects.
   /// </summary>
   public GameObject player0PurchasedStatusObj;
   public GameObject player0SelectStatusObj;
   public GameObject player1PurchasedStatusObj;
   public GameObject player1SelectStatusObj;
   public GameObject player2PurchasedStatusObj;
   public GameObject player2SelectStatusObj;
   public GameObject player3PurchasedStatusObj;
   public GameObject player3SelectStatusObj;
   public GameObject player4PurchasedStatusObj;
   public GameObject player4SelectStatusObj;
   // Use this for initialization
   void Start () {
      // Index 2 is highlighted on opening whatever character is active, and its model is shown,
      // but its scroll item is not enlarged here.
      mainCanvas=GameManager.instance.mainCanvas;
      currentSelectedID=2;
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();

   }
   void Update(){
   }

   public void BegainDrag(){
      isDraging=true;
   }

   public void EndDrag(){
      isDraging=false;
   }

   /// <summary>
   /// OnClickCharacter4 highlights index 0. All five click handlers run this same sequence and
   /// differ only in the index they assign. Clicking the item already highlighted snaps it to scale
   /// 1, hides its model, then scales it back to 1.2 over 0.3 s and shows the model again.
   /// </summary>
   public void OnClickCharacter4(){
      // Snapping the old item to scale 1 makes it shrink at once, so the DOScale to 1 that follows
      // starts from normal size.
      scrollItems[currentSelectedID].localScale=Vector3.one;
      characterObjs[currentSelectedID].SetActive(false);

      scrollItems[currentSelectedID].DOScale(Vector3.one,0.3f);
      currentSelectedID=0;
      scrollItems[currentSelectedID].DOScale(Vector3.one*1.2f,0.3f);
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();

   }

   /// <summary>
   /// Highlights index 1.
   /// </summary>
   public void OnClickCharacter2(){
      scrollItems[currentSelectedID].localScale=Vector3.one;
      characterObjs[currentSelectedID].SetActive(false);

      scrollItems[currentSelectedID].DOScale(Vector3.one,0.3f);
      currentSelectedID=1;
      scrollItems[currentSelectedID].DOScale(Vector3.one*1.2f,0.3f);
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();
   }

   /// <summary>
   /// Highlights index 2, the same index Start uses.
   /// </summary>
   public void OnClickCharacter1(){
      scrollItems[currentSelectedID].localScale=Vector3.one;

      characterObjs[currentSelectedID].SetActive(false);

      scrollItems[currentSelectedID].DOScale(Vector3.one,0.3f);
      currentSelectedID=2;
      scrollItems[currentSelectedID].DOScale(Vector3.one*1.2f,0.3f);
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();
   }


   /// <summary>
   /// Highlights index 3.
   /// </summary>
   public void OnClickCharacter3(){
      scrollItems[currentSelectedID].localScale=Vector3.one;

      characterObjs[currentSelectedID].SetActive(false);

      scrollItems[currentSelectedID].DOScale(Vector3.one,0.3f);
      currentSelectedID=3;
      scrollItems[currentSelectedID].DOScale(Vector3.one*1.2f,0.3f);
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();
   }

   /// <summary>
   /// Highlights index 4, which UpdateUIStatus shows without a buy button or status.
   /// </summary>
   public void OnClickCharacter5(){
      scrollItems[currentSelectedID].localScale=Vector3.one;
      characterObjs[currentSelectedID].SetActive(false);

      scrollItems[currentSelectedID].DOScale(Vector3.one,0.3f);
      currentSelectedID=4;
      scrollItems[currentSelectedID].DOScale(Vector3.one*1.2f,0.3f);
      characterObjs[currentSelectedID].SetActive(true);
      UpdateUIStatus();
   }

   /// <summary>
   /// Acts on the highlighted character. If it is not owned and the coins cover
   /// characterCreditNums[id], the price is deducted, the character is marked owned and made
   /// active. If coins are short, the buy-credit popup opens and nothing else changes. If it is
   /// owned but not active, it is made active at no cost.
   /// </summary>
   public void OnButtonPressed(){

      switch (currentSelectedID) {
         case 0:

            if(GameDatas.player0PurchasedStatus==0){
               // Equal coins are enough: with 300 coins and a price of 300 the purchase goes
               // through and leaves 0.
               if(GameDatas.totalCoinNum>=GameDatas.characterCreditNums[0]){
                  GameDatas.totalCoinNum-=GameDatas.characterCreditNums[0];
                  GameDatas.player0PurchasedStatus=1;
                  GameDatas.activePlayerID=0;
                  // Called after activePlayerID is set, so it sees the newly chosen character.
                  GameManager.Player.SetPlayerModel();
                    //update playermodel
               }else{
                    //not enough credit, popup need more
                  ShowBuyCreditPopup();
               }
            }else if(GameDatas.activePlayerID!=0){
               // Owned but not in use, so it is equipped without charge; if it is already active,
               // nothing happens.
               GameDatas.activePlayerID=0;
               GameManager.Player.SetPlayerModel();
            }
            break;
         case 1:


            if(GameDatas.player1PurchasedStatus==0){
               if(GameDatas.totalCoinNum>=GameDatas.characterCreditNums[1]){
                  GameDatas.totalCoinNum-=GameDatas.characterCreditNums[1];
                  GameDatas.player1PurchasedStatus=1;
                  GameDatas.activePlayerID=1;
                  GameManager.Player.SetPlayerModel();
                    //update playermodel
               }else{
                    //not enough credit, popup need more
                  ShowBuyCreditPopup();
               }
            }else if(GameDatas.activePlayerID!=1){
               GameDatas.activePlayerID=1;
               GameManager.Player.SetPlayerModel();
            }

            break;
         case 2:


            if(GameDatas.player2PurchasedStatus==0){
               if(GameDatas.totalCoinNum>=GameDatas.characterCreditNums[2]){
                  GameDatas.totalCoinNum-=GameDatas.characterCreditNums[2];
                  GameDatas.player2PurchasedStatus=1;
                  GameDatas.activePlayerID=2;
                  GameManager.Player.SetPlayerModel();
                    //update playermodel
               }else{
                    //not enough credit, popup need more
                  ShowBuyCreditPopup();
               }
            }else if(GameDatas.activePlayerID!=2){
               GameDatas.activePlayerID=2;
               GameManager.Player.SetPlayerModel();
            }



            break;
         case 3:


            if(GameDatas.player3PurchasedStatus==0){
               if(GameDatas.totalCoinNum>=GameDatas.characterCreditNums[3]){
                  GameDatas.totalCoinNum-=GameDatas.characterCreditNums[3];
                  GameDatas.player3PurchasedStatus=1;
                  GameDatas.activePlayerID=3;
                  GameManager.Player.SetPlayerModel();
                    //update playermodel
               }else{
                    //not enough credit, popup need more
                  ShowBuyCreditPopup();
               }
            }else if(GameDatas.activePlayerID!=3){
               GameDatas.activePlayerID=3;
               GameManager.Player.SetPlayerModel();
            }

            break;
         // Index 4 has no purchase or equip action here.
         case 4:
            break;

      }
      // Runs after every branch, including a failed purchase, so the panel matches the current
      // coins, ownership and active character.
      UpdateUIStatus();

   }

   /// <summary>
   /// Refreshes the row badges first, then the panel for the highlighted character. For indices 0
   /// to 3 the status follows a fixed priority: in use beats owned, and owned beats price, so an
   /// active character never shows a price.
   /// </summary>
   public void UpdateUIStatus(){
      UpdatePurchaseUI();
      UpdateSelectUI();

      switch (currentSelectedID) {
         case 0://tasha
             nameTextLoc.SetTerm("TashaName");
             infotextLoc.SetTerm("TashaInfo");
             buyButton.SetActive(true);

            if(GameDatas.activePlayerID==0){
               selectedStatusObj.SetActive(true);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(false);
            }else if(GameDatas.player0PurchasedStatus!=0){
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(true);
               priceInfoObj.SetActive(false);
            }else{
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(true);
               // Shows the same characterCreditNums entry that OnButtonPressed charges, turned
               // into text by concatenating with an empty string.
               priceInfoText.text=GameDatas.characterCreditNums[0]+"";
            }

            break;
         case 1://santa
             nameTextLoc.SetTerm("SantaName");
             infotextLoc.SetTerm("SantaInfo");
             buyButton.SetActive(true);

            if(GameDatas.activePlayerID==1){
               selectedStatusObj.SetActive(true);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(false);
            }else if(GameDatas.player1PurchasedStatus!=0){
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(true);
               priceInfoObj.SetActive(false);
            }else{
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(true);
               priceInfoText.text=GameDatas.characterCreditNums[1]+"";
            }
            break;
         case 2://jack
             buyButton.SetActive(true);
             nameTextLoc.SetTerm("JackName");
             infotextLoc.SetTerm("JackInfo");

            if(GameDatas.activePlayerID==2){
               selectedStatusObj.SetActive(true);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(false);
            }else if(GameDatas.player2PurchasedStatus!=0){
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(true);
               priceInfoObj.SetActive(false);
            }else{
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(true);
               priceInfoText.text=GameDatas.characterCreditNums[2]+"";
            }
            break;
         case 3://john
             nameTextLoc.SetTerm("JohnName");
             infotextLoc.SetTerm("JohnInfo");
             buyButton.SetActive(true);

            if(GameDatas.activePlayerID==3){
               selectedStatusObj.SetActive(true);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(false);
            }else if(GameDatas.player3PurchasedStatus!=0){
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(true);
               priceInfoObj.SetActive(false);
            }else{
               selectedStatusObj.SetActive(false);
               selectStatusObj.SetActive(false);
               priceInfoObj.SetActive(true);
               priceInfoText.text=GameDatas.characterCreditNums[3]+"";
            }
            break;
         // Not for sale yet: no in-use, select or price status.
         case 4://new
             nameTextLoc.SetTerm("NewHeroName");
             infotextLoc.SetTerm("NewHeroInfo");
             buyButton.SetActive(false);
             selectedStatusObj.SetActive(false);
             selectStatusObj.SetActive(false);
             priceInfoObj.SetActive(false);
            break;

      }
   }


   /// <summary>
   /// Creates a new popup instance on each call. SetParent with worldPositionStays false keeps the
   /// prefab's local layout under the main canvas, and Open is called only after the popup is
   /// active and parented.
   /// </summary>
   private void ShowBuyCreditPopup(){
      GameObject buyCredit=Instantiate(buyCreditPrefab);

      buyCredit.SetActive(true);

      buyCredit.transform.SetParent(GameManager.instance.mainCanvas.transform,false);

      buyCredit.GetComponent<Popup>().Open();

   }



   /// <summary>
   /// Turns all five badges off first, so at most one is on; an activePlayerID outside 0 to 4
   /// leaves all of them off.
   /// </summary>
   private void UpdateSelectUI(){
      player0SelectStatusObj.SetActive(false);
      player1SelectStatusObj.SetActive(false);
      player2SelectStatusObj.SetActive(false);
      player3SelectStatusObj.SetActive(false);
      player4SelectStatusObj.SetActive(false);
      switch (GameDatas.activePlayerID) {
         case 0:
            player0SelectStatusObj.SetActive(true);
            break;
         case 1:
            player1SelectStatusObj.SetActive(true);
            break;
         case 2:
            player2SelectStatusObj.SetActive(true);

            break;
         case 3:
            player3SelectStatusObj.SetActive(true);
            break;
         case 4:
            player4SelectStatusObj.SetActive(true);
            break;

      }
   }


   /// <summary>
   /// Indices 1 and 2 are always shown as owned. Indices 0, 3 and 4 follow their GameDatas flags,
   /// where any non-zero value counts as owned.
   /// </summary>
   private void UpdatePurchaseUI(){
      player2PurchasedStatusObj.SetActive(true);
      player1PurchasedStatusObj.SetActive(true);

      if(GameDatas.player0PurchasedStatus!=0){
         player0PurchasedStatusObj.SetActive(true);
      }else{
         player0PurchasedStatusObj.SetActive(false);
      }

      if(GameDatas.player3PurchasedStatus!=0){
         player3PurchasedStatusObj.SetActive(true);
      }else{
         player3PurchasedStatusObj.SetActive(false);
      }

      if(GameDatas.player4PurchasedStatus!=0){
         player4PurchasedStatusObj.SetActive(true);
      }else{
         player4PurchasedStatusObj.SetActive(false);
      }
   }
}
