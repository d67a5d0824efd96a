/*
 * Drives the in-run heads-up display. Each frame, Update copies distance, record, credit and golem
 * counters from GameManager and GameDatas into text fields. Other public methods toggle power-up
 * icons, the dash button and the lives bar. Pickup feedback spawns images from the "UI" pool and
 * tweens them with DOTween from a corner point to a target; when each tween finishes, the image is
 * despawned and a follow-up step runs (a "+n" label for credits, a lives-bar refresh for lives).
 * Start must run before any pickup effect, because it fills creditsImagePos and creditTextPos.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using PathologicalGames;
using DarkTonic.MasterAudio;
using DG.Tweening;


public class HUD : MonoBehaviour {
    [SerializeField]
    Text distanceText;

    [SerializeField]
    Text recordText;
    
    [SerializeField]
    Text golemRecordText;

    [SerializeField]
    Text creditText;

    [SerializeField]
    Text golemScoreText;
    
    [SerializeField]
    RectTransform HpDisplay;
    
    [SerializeField]
    float maxXPos;
    
    [SerializeField]
    float minXPos;
    
    [SerializeField]
    Camera uiCamera;
    
    [SerializeField]
    RectTransform targetCreditImage;
    
    [SerializeField]
    RectTransform addCreditText;

    /// <summary>
    /// Screen-origin point in this HUD's local space, with x mirrored in Start. Every credit and
    /// life image starts its flight here and is reset to it before going back to the pool.
    /// </summary>
    Vector2 creditsImagePos;

    [SerializeField]
    GameObject oneCreditImagePrefab;

    [SerializeField]
    GameObject manyCreditImagePrefab;

    [SerializeField]
    GameObject lifeImagePrefab;

    [SerializeField]
    RectTransform lifeImageParent;

    [SerializeField]
    RectTransform creditParent;

    [SerializeField]
    GameObject addCreditTextPrefab;

    [SerializeField]
    RectTransform creditTextParent;

    [SerializeField]
    RectTransform creditTextTemplete;

    /// <summary>
    /// Resting position of the "+n" credit label, copied from the template in Start; each spawned
    /// label is placed here.
    /// </summary>
    Vector2 creditTextPos;

    [SerializeField]
    GameObject superModeIcon;
    
    [SerializeField]
    GameObject invisibleModeIcon;
    
    [SerializeField]
    GameObject magnetModeIcon;

    [SerializeField]
    GameObject doubleCreditModeIcon;
        
    [SerializeField]
    GameObject dashButton;
    
    [SerializeField]
    GameObject dashButtonInactive;
    
    [SerializeField]
    CanvasGroup startPowerupButtons;
    
    [SerializeField]
    Text superModeNumText;
    
    [SerializeField]
    UnityEngine.UI.Image superModeButtonImage;
    
    [SerializeField]
    Text invisibleModeNumText;
    
    [SerializeField]
    UnityEngine.UI.Image invisibleModeButtonImage;
    
    [SerializeField]
    Text doubleCreditModeNumText;
    
    [SerializeField]
    UnityEngine.UI.Image doubleCreditModeButtonImage;
    
    [SerializeField]
    Text magnetModeNumText;
    
    [SerializeField]
    UnityEngine.UI.Image magnetModeButtonImage;
    
    [SerializeField]
    Text crashSnowManNum;
    
    [SerializeField]
    CanvasGroup LeftButton;

    [SerializeField]
    CanvasGroup RightButton;

    /// <summary>
    /// Slot i here pairs with slot i of inActiveLifeImages, and SetInitialLivesBarLength indexes
    /// both with the same i, so the second array must be at least as long as this one.
    /// </summary>
    [SerializeField]
    GameObject[] activeLifeImages;
    
    [SerializeField]
    GameObject[] inActiveLifeImages;

    void Start () {
        RectTransform rect = GetComponent<RectTransform>();
        // Vector2.zero is the bottom-left corner of the screen. Converting it through uiCamera
        // gives that corner in this rect's local coordinates, and negating x moves it to the
        // mirrored point: with a 1280x720 rect and a centred pivot, (-640,-360) becomes
        // (640,-360).
        RectTransformUtility.ScreenPointToLocalPointInRectangle (rect, Vector2.zero, uiCamera, out creditsImagePos);
        creditsImagePos.x *= -1;
        creditTextPos = creditTextTemplete.anchoredPosition;
        // CeilToInt rounds any fraction up, so 12.1 metres shows as "13M".
        recordText.text = Mathf.CeilToInt(GameDatas.recordDistance).ToString() + "M";
        golemRecordText.text = GameDatas.recordGolemOneRound.ToString();
        crashSnowManNum.text = GameManager.Player.enterDashModeLevelNum.ToString();
    }

    #region credit picking effect

    /// <summary>
    /// Final step of a credit flight. The image is hidden and reset to its start position and full
    /// scale before despawning, so its next spawn starts clean. Then a " + n" label is spawned that
    /// grows from zero to full scale over one second and is handed to PostCreditTextEffect.
    /// </summary>
    void PostPickCreditEffect(RectTransform imageCredit, int creditNum){
        imageCredit.gameObject.SetActive(false);
        imageCredit.anchoredPosition = creditsImagePos;
        imageCredit.localScale = Vector3.one;
        PoolManager.Pools["UI"].Despawn(imageCredit);
        Text addCreditText = PoolManager.Pools["UI"].Spawn(addCreditTextPrefab).GetComponent<Text>();
        addCreditText.text = " + " + creditNum;
        addCreditText.rectTransform.SetParent(creditTextParent);
        addCreditText.rectTransform.anchoredPosition = creditTextPos;
        addCreditText.rectTransform.localScale = Vector3.zero;
        addCreditText.rectTransform.DOScale(Vector3.one, 1f).OnComplete(delegate 
        {
            PostCreditTextEffect(addCreditText);
        });
    }

    /// <summary>
    /// Zeroes the scale before despawning, so the pooled label stays invisible until its next
    /// grow-in.
    /// </summary>
    void PostCreditTextEffect(Text addCreditText){
        addCreditText.rectTransform.localScale = Vector3.zero;
        PoolManager.Pools["UI"].Despawn(addCreditText.transform);
    }

    #endregion

    #region Teach Button 

    /// <summary>
    /// Shows both steering hints at full opacity. HideButton runs two seconds later through Invoke,
    /// which finds the method by its string name, so renaming HideButton would silently stop the
    /// hiding.
    /// </summary>
    public void ShowTeachButton(){
        LeftButton.gameObject.SetActive(true);
        LeftButton.alpha = 1f;
        RightButton.gameObject.SetActive(true);
        RightButton.alpha = 1f;
        Invoke("HideButton", 2f);
    }

    /// <summary>
    /// Fades each hint out over two seconds and deactivates each one only when its own fade
    /// completes.
    /// </summary>
    void HideButton(){
        LeftButton.DOFade(0, 2f).OnComplete(delegate 
        {
            LeftButton.gameObject.SetActive(false);
        });

        RightButton.DOFade(0, 2f).OnComplete(delegate 
        {
            RightButton.gameObject.SetActive(false);
        });
    }
    
    #endregion

    /// <summary>
    /// Picks the pooled sprite by pickup size: 5 or more credits uses the many-credit image, while
    /// 4 gives the single one. The image flies to the target's anchoredPosition while shrinking to
    /// 40% over 0.8 seconds, then goes to PostPickCreditEffect. That position is used as-is in
    /// creditParent's space, so both parents need matching anchor frames for the image to land on
    /// the counter.
    /// </summary>
    public void ShowPickCreditEffect(int creditNum){
        RectTransform creditsImage;
        if(creditNum >= 5){
            creditsImage = PoolManager.Pools["UI"].Spawn(manyCreditImagePrefab) as RectTransform;
        }else{
            creditsImage = PoolManager.Pools["UI"].Spawn(oneCreditImagePrefab) as RectTransform;
        }
        creditsImage.SetParent(creditParent);
        creditsImage.anchoredPosition = creditsImagePos;
        creditsImage.localScale = Vector3.one;
        creditsImage.gameObject.SetActive(true);
        creditsImage.DOAnchorPos(targetCreditImage.anchoredPosition, 0.8f).OnComplete(delegate 
        {
            PostPickCreditEffect(creditsImage, creditNum);
        });
        creditsImage.DOScale(Vector3.one * 0.4f, 0.8f);
        // With double credit active, a second identical flight starts 0.2 seconds later, so one
        // pickup produces two "+n" labels.
        if(GameManager.Player.doubleCreditStatus){
            StartCoroutine(ShowPickCreditEffect2(creditNum));
        }
    }

    /// <summary>
    /// Repeats the ShowPickCreditEffect flight after a 0.2 second wait. The wait runs as a
    /// coroutine on this MonoBehaviour, so deactivating the HUD's GameObject during it cancels the
    /// second flight.
    /// </summary>
    IEnumerator ShowPickCreditEffect2(int creditNum){
        yield return new WaitForSeconds(0.2f);
        RectTransform creditsImage;
        if(creditNum >= 5){
            creditsImage = PoolManager.Pools["UI"].Spawn(manyCreditImagePrefab) as RectTransform;
        }else{
            creditsImage = PoolManager.Pools["UI"].Spawn(oneCreditImagePrefab) as RectTransform;
        }
        creditsImage.SetParent(creditParent);
        creditsImage.anchoredPosition = creditsImagePos;
        creditsImage.localScale = Vector3.one;
        creditsImage.gameObject.SetActive(true);
        creditsImage.DOAnchorPos(targetCreditImage.anchoredPosition, 0.8f).OnComplete(delegate 
        {
            PostPickCreditEffect(creditsImage, creditNum);
        });
        creditsImage.DOScale(Vector3.one * 0.4f, 0.8f);
    }

    /// <summary>
    /// Ends a life flight by resetting and despawning the image and then redrawing the lives bar,
    /// so the bar changes only after the image has arrived.
    /// </summary>
    void PostPickLifeEffect(RectTransform lifeImage, int lifeNum){
        lifeImage.gameObject.SetActive(false);
        lifeImage.anchoredPosition = creditsImagePos;
        lifeImage.localScale = Vector3.one;
        PoolManager.Pools["UI"].Despawn(lifeImage);
        SetLivesBarStatus(lifeNum);
    }
    
    public void ShowPickLifeEffect(int lifeNum){
        RectTransform lifeImage;
        lifeImage = PoolManager.Pools["UI"].Spawn(lifeImagePrefab) as RectTransform;
        // Life slots are 85 units apart starting at x 0, so lifeNum 3 targets (170, 0). Because
        // lifeNum is also the count passed to SetLivesBarStatus, the image lands on the last
        // filled slot.
        Vector2 lifeImageTargetImagePos = new Vector2((lifeNum - 1) * 85, 0f);
        lifeImage.SetParent(lifeImageParent);
        lifeImage.anchoredPosition = creditsImagePos;
        lifeImage.localScale = Vector3.one;
        lifeImage.gameObject.SetActive(true);
        lifeImage.DOAnchorPos(lifeImageTargetImagePos, 0.8f).OnComplete(delegate 
        {
            PostPickLifeEffect(lifeImage, lifeNum);
        });
        lifeImage.DOScale(Vector3.one * 0.45f, 0.8f);
    }

    /// <summary>
    /// This setter and the three below are each equivalent to SetActive(status) on their icon.
    /// </summary>
    public void SetSuperModeIconStatus(bool status){
        if(status){
            superModeIcon.SetActive(true);
        }else{
            superModeIcon.SetActive(false);
        }
    }
    
    public void SetInvisibleModeIconStatus(bool status){
        if(status){
            invisibleModeIcon.SetActive(true);
        }else{
            invisibleModeIcon.SetActive(false);
        }
    }

    public void SetMagnetModeIconStatus(bool status){
        if(status){
            magnetModeIcon.SetActive(true);
        }else{
            magnetModeIcon.SetActive(false);
        }
    }

    public void SetDoubleCreditModeIconStatus(bool status){
        if(status){
            doubleCreditModeIcon.SetActive(true);
        }else{
            doubleCreditModeIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the active and inactive dash buttons mutually exclusive. GetDashButtonStatus reads
    /// only activeSelf, so it can report true even while a parent object is hidden.
    /// </summary>
    public void SetDashButtonStatus(bool status){
        dashButton.SetActive(status);
        dashButtonInactive.SetActive (!status);
    }

    public bool GetDashButtonStatus(){
        return dashButton.activeSelf;
    }

    /// <summary>
    /// Sets the length of the lives bar. Slots below livesNum show both their filled and empty
    /// images, and the rest hide both; with 5 slots, livesNum 3 shows slots 0 to 2. A value above
    /// the slot count shows every slot, and 0 or less hides all of them.
    /// </summary>
    public void SetInitialLivesBarLength(int livesNum){
        for (int i=0; i < activeLifeImages.Length; i++) {
            if(i < livesNum){
                activeLifeImages[i].SetActive(true);
                inActiveLifeImages[i].SetActive(true);
            }else{
                activeLifeImages[i].SetActive(false);
                inActiveLifeImages[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills the slots below livesNum and empties the rest by toggling only the filled images. The
    /// empty backgrounds set by SetInitialLivesBarLength stay in place, so a lost life shows as an
    /// empty slot rather than a shorter bar.
    /// </summary>
    public void SetLivesBarStatus(int livesNum){
        for (int i=0; i < activeLifeImages.Length; i++) {
            if(i < livesNum){
                activeLifeImages[i].SetActive(true);
            }else{
                activeLifeImages[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns without changing the panel if all four shop counts are zero. Otherwise each stocked
    /// item becomes clickable and opaque, and each empty item is dimmed to alpha 60/255, about
    /// 0.24, with its raycastTarget left as it was.
    /// </summary>
    public void ShowStartPowerUpButton(){
        if(GameDatas.shopSuperModeNum == 0 && GameDatas.shopInvisibleModeNum == 0 && 
            GameDatas.shopDoubleCreditModeNum == 0 && GameDatas.shopMagnetModeNum == 0){
            return;
        }
        superModeNumText.text = GameDatas.shopSuperModeNum.ToString();
        if(GameDatas.shopSuperModeNum > 0){
            superModeButtonImage.raycastTarget = true;
            Color tempColor = superModeButtonImage.color;
            tempColor.a = 255;
            superModeButtonImage.color = tempColor;
        }else{
            Color tempColor = superModeButtonImage.color;
            tempColor.a = 60f/255f;
            superModeButtonImage.color = tempColor;
        }
        invisibleModeNumText.text = GameDatas.shopInvisibleModeNum.ToString();
        if(GameDatas.shopInvisibleModeNum > 0){
            invisibleModeButtonImage.raycastTarget = true;
            Color tempColor = invisibleModeButtonImage.color;
            tempColor.a = 255;
            invisibleModeButtonImage.color = tempColor;
        }else{
            Color tempColor = invisibleModeButtonImage.color;
            tempColor.a = 60f/255f;
            invisibleModeButtonImage.color = tempColor;
        }
        doubleCreditModeNumText.text = GameDatas.shopDoubleCreditModeNum.ToString();
        if(GameDatas.shopDoubleCreditModeNum > 0){
            doubleCreditModeButtonImage.raycastTarget = true;
            Color tempColor = doubleCreditModeButtonImage.color;
            tempColor.a = 255;
            doubleCreditModeButtonImage.color = tempColor;
        }else{
            Color tempColor = doubleCreditModeButtonImage.color;
            tempColor.a = 60f/255f;
            doubleCreditModeButtonImage.color = tempColor;
        }
        magnetModeNumText.text = GameDatas.shopMagnetModeNum.ToString();
        if(GameDatas.shopMagnetModeNum > 0){
            magnetModeButtonImage.raycastTarget = true;
            Color tempColor = magnetModeButtonImage.color;
            tempColor.a = 255;
            magnetModeButtonImage.color = tempColor;
        }else{
            Color tempColor = magnetModeButtonImage.color;
            tempColor.a = 60f/255f;
            magnetModeButtonImage.color = tempColor;
        }
        
        // Alpha is reset because an earlier HideStartPowerupButtons fade leaves the group at 0.
        // The panel hides itself after four seconds, again through a string-named Invoke.
        startPowerupButtons.alpha = 1f;
        startPowerupButtons.gameObject.SetActive(true);
        Invoke("HideStartPowerupButtons", 4f);        
    }

    /// <summary>
    /// Fades the panel out over 0.8 seconds and deactivates it when the fade ends.
    /// </summary>
    void HideStartPowerupButtons(){
        startPowerupButtons.DOFade(0, 0.8f).OnComplete(delegate 
        {
            startPowerupButtons.gameObject.SetActive(false);
        });
    }
    
    /// <summary>
    /// A count of zero or less is clamped to 0 and nothing else happens. Otherwise the mode is
    /// registered, one item is consumed, and the button is dimmed and made non-clickable, so each
    /// item can be used once per showing of the panel.
    /// </summary>
    public void SuperModeButtonPressed(){
        if(GameDatas.shopSuperModeNum <= 0){
            GameDatas.shopSuperModeNum = 0;
        }else{
            GameManager.Player.RegisterSuperMode();
            GameDatas.shopSuperModeNum--;            
            superModeNumText.text = GameDatas.shopSuperModeNum.ToString();
            Color tempColor = superModeButtonImage.color;
            tempColor.a = 60f/255f;
            superModeButtonImage.color = tempColor;
            superModeButtonImage.raycastTarget = false;
        }
    }
    
    /// <summary>
    /// Follows the same flow as SuperModeButtonPressed, for the invisible mode.
    /// </summary>
    public void InvisibleModeButtonPressed(){
        if(GameDatas.shopInvisibleModeNum <= 0){
            GameDatas.shopInvisibleModeNum = 0;
        }else{
            GameManager.Player.RegisterInvisibleMode();
            GameDatas.shopInvisibleModeNum--;
            invisibleModeNumText.text = GameDatas.shopInvisibleModeNum.ToString();
            Color tempColor = invisibleModeButtonImage.color;
            tempColor.a = 60f/255f;
            invisibleModeButtonImage.color = tempColor;
            invisibleModeButtonImage.raycastTarget = false;
        }
    }

    public void DoubleCreditModeButtonPressed(){
        if(GameDatas.shopDoubleCreditModeNum <= 0){
            GameDatas.shopDoubleCreditModeNum = 0;
        }else{
            // If double credit is already running, the press is ignored and no stock is consumed.
            if(GameManager.Player.doubleCreditStatus){
                return;
            }
            GameManager.Player.RegisterDoubleCreditMode();
            GameDatas.shopDoubleCreditModeNum--;
            doubleCreditModeNumText.text = GameDatas.shopDoubleCreditModeNum.ToString();
            Color tempColor = doubleCreditModeButtonImage.color;
            tempColor.a = 60f/255f;
            doubleCreditModeButtonImage.color = tempColor;
            doubleCreditModeButtonImage.raycastTarget = false;
        }
    }

    public void MagnetModeButtonPressed(){
        if(GameDatas.shopMagnetModeNum <= 0){
            GameDatas.shopMagnetModeNum = 0;
        }else{
            // If the magnet is already on, the press is ignored, so no item is used up.
            if(GameManager.Player.magnetOnStatus){
                return;
            }
            GameManager.Player.RegisterMagnetMode();
            GameDatas.shopMagnetModeNum--;
            magnetModeNumText.text = GameDatas.shopMagnetModeNum.ToString();
            Color tempColor = magnetModeButtonImage.color;
            tempColor.a = 60f/255f;
            magnetModeButtonImage.color = tempColor;
            magnetModeButtonImage.raycastTarget = false;
        }
    }

    /// <summary>
    /// Refreshes every counter each frame, so values changed anywhere in GameManager or GameDatas
    /// appear without any explicit call.
    /// </summary>
    void Update () {
        distanceText.text = (Mathf.CeilToInt(GameManager.LevelManager.TotalDistance)).ToString() + "M";
        recordText.text = Mathf.CeilToInt(GameDatas.recordDistance).ToString() + "M";
        creditText.text = GameManager.CurrentCreditCounter.ToString();
        golemScoreText.text = GameManager.Player.crashSnowManSafeCounter.ToString();
        // Remaining golem crushes before dash mode, floored at zero: a target of 10 with 7 crushes
        // shows 3, and with 12 crushes it shows 0 rather than -2.
        int remainGolemCrushNum = ((GameManager.Player.enterDashModeLevelNum - GameManager.Player.crashSnowManCounter) > 0) ? (GameManager.Player.enterDashModeLevelNum - GameManager.Player.crashSnowManCounter) : 0;
        crashSnowManNum.text = remainGolemCrushNum.ToString();
        golemRecordText.text = GameDatas.recordGolemOneRound.ToString();
    }
}
