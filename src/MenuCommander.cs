/*
 * Handlers for menu buttons, toggles and sliders. Game-flow buttons forward to GameManager.
 * Settings handlers store the chosen value in GameDatas and apply it to audio, graphics or camera,
 * and the rest open popups or GooglePlayerServices screens.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DarkTonic.MasterAudio;


public class MenuCommander : MonoBehaviour {


    public void PauseToMainMenu(){
        GameManager.PausetoMainMenu();
    }

    public void ShowMainMenu(){
        GameManager.OnShowMainMenu();
    }
    
    public void ResumeGame(){
        GameManager.ResumeGame();
    }
    
    public void RelifeGame(){
        GameManager.RelifeGame();
    }
    
    public void RestartGame(){
        GameManager.RestartGame();
    }
    
    /// <summary>
    /// controllerSetting stores 1 for tilt and 0 for touch, the same encoding SettingMenu reads.
    /// </summary>
    public void SetControlMode(bool tiltStatus){
        if(tiltStatus){
            GameDatas.controllerSetting = 1;
        }else{
            GameDatas.controllerSetting = 0;
        }
    }

	/// <summary>
	/// The argument is not read. Each call flips graphicQuality between 0 and 1, and
	/// SetGraphicQuality receives true when the new value is 1.
	/// </summary>
	public void SetQualityLevelLow(bool lowLevel){
        if(GameDatas.graphicQuality == 0){
            GameDatas.graphicQuality = 1;
            GameManager.SetGraphicQuality(true);
        }else{
            GameDatas.graphicQuality = 0;
            GameManager.SetGraphicQuality(false);
        }
    }

    /// <summary>
    /// Only a slider value of exactly 1 counts as on; any lower value turns music off. Turning
    /// music on starts the menu playlist in the main menu and both in-game playlists in any other
    /// state.
    /// </summary>
    public void SetMusicStatus(Slider slider){
        if(slider.value == 1f){
            MasterAudio.PlaylistMasterVolume = 1f;
            if(GameManager.instance.state == GameManager.GameState.MainMenu){
                MasterAudio.StartPlaylist("MenuBGMController", "MenuBGM");
            }else{
                MasterAudio.StartPlaylist("PlayingBGM1Controller", "PlayingBGM1");
                MasterAudio.StartPlaylist("PlayingBGM2Controller", "PlayingBGM2");
            }
            GameDatas.musicSetting = 1;
        }else{
            MasterAudio.PlaylistMasterVolume = 0f;
            MasterAudio.StopAllPlaylists();
            GameDatas.musicSetting = 0;
        }
    }
    
    /// <summary>
    /// Uses the same on/off rule as the music slider, applied to the master volume.
    /// </summary>
    public void SetSoundFXStatus(Slider slider){
        if(slider.value == 1f){
            MasterAudio.MasterVolumeLevel = 1f;
            GameDatas.soundFXSetting = 1;
        }else{
            MasterAudio.MasterVolumeLevel = 0f;
            GameDatas.soundFXSetting = 0;
        }
    }

    /// <summary>
    /// cameraPosLevel uses 2 for near, 1 for middle and 0 for far, as in the two handlers below.
    /// Choosing the level already set does nothing, and the player is flagged to move the camera
    /// only while the game is paused.
    /// </summary>
    public void SetCameraViewStatusNear(bool nearMode){
        if(GameDatas.cameraPosLevel != 2){
            GameDatas.cameraPosLevel = 2;
            if(GameManager.CurrentState == GameManager.GameState.Paused){
                GameManager.Player.changeCameraPos = true;
            }
        }
    }
    
    public void SetCameraViewStatusMiddle(bool middleMode){
        if(GameDatas.cameraPosLevel != 1){
            GameDatas.cameraPosLevel = 1;
            if(GameManager.CurrentState == GameManager.GameState.Paused){
                GameManager.Player.changeCameraPos = true;
            }
        }
    }

    public void PlayPunchSound(){
        GameManager.PlaySoundFX("PunchDesk");
    }

    public void SetCameraViewStatusFar(bool farMode){
        if(GameDatas.cameraPosLevel != 0){
            GameDatas.cameraPosLevel = 0;
            if(GameManager.CurrentState == GameManager.GameState.Paused){
                GameManager.Player.changeCameraPos = true;
            }
        }
    }
    
    public void ShowBuyCreditPopup(){
        GameObject popup = Instantiate(GameManager.instance.buyCreditPrefab);
        popup.SetActive(true);
        popup.transform.SetParent(GameManager.instance.mainCanvas.transform, false);
        popup.GetComponent<Popup>().Open();
    }
    
    public void ShowAchievement(){
        GooglePlayerServices.showAchievementsUI();
    }
    
    public void ShowRank(){
        GooglePlayerServices.showLeaderBoardsUI();
    }
    
    /// <summary>
    /// Calls GooglePlayerServices.ResetBoard and then ResetAllAchievements.
    /// </summary>
    public void ResetRecordForTest(){
        GooglePlayerServices.ResetBoard();
        GooglePlayerServices.ResetAllAchievements();
    }
}
