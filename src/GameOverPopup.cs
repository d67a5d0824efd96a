/*
 * Shows the game-over results. Start fills the record labels. PlayScoreText reveals any broken
 * records, schedules three firework sounds, and tweens private counters to the round's distance,
 * coins and golem count. Update copies those counters into the labels each frame once the flag is
 * set. The score sound stops when the 1.5 s distance tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameOverPopup : MonoBehaviour {


   public Text scoreText;
   public Text creditText;
   public Text golemNumText;
   public Text recordText;
   public Text golemRecordText;
   public Text newRecordText;
   public GameObject newRecordTextObj;
   public Text newGolemRecordText;
   public GameObject newGolemRecordTextObj;
   public GameObject newRecordObj;


   public ParticleSystem snowParticle1;
   public ParticleSystem snowParticle2;
   public ParticleSystem snowParticle3;
   private float scoreValue;
   private int creditValue;
   private int golemValue;

   private bool begainPlayScoreText;
   // Use this for initialization
   void Start () {
      // The distance is rounded up, so 123.2 shows as 124 M.
      recordText.text=Mathf.CeilToInt(GameDatas.recordDistance)+" M";

      golemRecordText.text=GameDatas.recordGolemOneRound+"";

   }

   void Update () {
      // The labels stay as they are until PlayScoreText sets this flag.
      if(begainPlayScoreText){
         scoreText.text=Mathf.CeilToInt(scoreValue)+" M";
         creditText.text=creditValue+"";
         golemNumText.text=golemValue+"";
      }
   }

   private void PlayFirework(){
      GameManager.PlaySoundFX("Firework");
   }
    public void PlayScoreText() {
        begainPlayScoreText = true;

        if(GameManager.brokenRecord||GameManager.brokenGolemRecord){

         if(GameManager.brokenRecord){
            newRecordText.text=Mathf.CeilToInt(GameDatas.recordDistance).ToString()+" M";
            newRecordTextObj.SetActive(true);
         }

         if(GameManager.brokenGolemRecord){
            newGolemRecordText.text=Mathf.CeilToInt(GameDatas.recordGolemOneRound).ToString();
            newGolemRecordTextObj.SetActive(true);
         }
         newRecordObj.SetActive(true);
         //play three firework
         Invoke("PlayFirework", 1);
         // Fireworks play at 1, 1.5 and 2 seconds, only when at least one record was broken.
         Invoke("PlayFirework", 1.5f);
         Invoke("PlayFirework", 2);
      }

      GameManager.PlaySoundFX("scoreFX");
      float totalDistance = GameManager.GetCurrentDistance();
      DOTween.To(() => scoreValue, x => scoreValue = x, totalDistance, 1.5f).OnComplete(()=>{StopScoreAudioFX();});
      // creditValue and golemValue are ints, so these tweens step through whole numbers over 1 s.
      DOTween.To(() => creditValue, x => creditValue = x, GameManager.CurrentCreditCounter, 1f);
      DOTween.To(() => golemValue, x => golemValue = x, GameManager.Player.crashSnowManSafeCounter, 1f);
   }

   private void StopScoreAudioFX(){
      GameManager.StopSoundFX("scoreFX");
   }
    void OnDestroy()
    {
        // Cancels any PlayFirework calls that PlayScoreText scheduled and that are still pending.
        CancelInvoke();
    }
}
