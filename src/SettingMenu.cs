/*
 * Copies the stored settings in GameDatas into the settings screen's controls at start. Each
 * toggle pair or trio ends with exactly one control on, and each slider is set to 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingMenu : MonoBehaviour {
    public Toggle tiltControlMode;
    public Toggle touchControlMode;
    
    public Toggle nearMode;
    public Toggle middleMode;
    public Toggle farMode;
    
    public Slider musicSlider;
    public Slider SoundFXSlider;
    
    public Toggle graphicLow;
    public Toggle graphicHigh;
    
	void Start () {
        // In Unity UI, assigning isOn or value raises the control's onValueChanged event when the
        // value changes, so any handlers wired to these controls run during Start.
        if(GameDatas.controllerSetting == 1){
            tiltControlMode.isOn = true;
            touchControlMode.isOn = false;
        }else{
            tiltControlMode.isOn = false;
            touchControlMode.isOn = true;
        }
        
        if(GameDatas.graphicQuality == 0){
            graphicLow.isOn = true;
            graphicHigh.isOn = false;
        }else{
            graphicLow.isOn = false;
            graphicHigh.isOn = true;
        }
        
        if(GameDatas.musicSetting == 1){
            musicSlider.value = 1f;
        }else{
            musicSlider.value = 0f;
        }
        
        if(GameDatas.soundFXSetting == 1){
            SoundFXSlider.value = 1f;
        }else{
            SoundFXSlider.value = 0f;
        }
        
        // cameraPosLevel 0 selects far and 1 selects middle; any other value, including 2, selects
        // near.
        if(GameDatas.cameraPosLevel == 0){
            nearMode.isOn = false;
            middleMode.isOn = false;
            farMode.isOn = true;
        }else if(GameDatas.cameraPosLevel == 1){
            nearMode.isOn = false;
            middleMode.isOn = true;
            farMode.isOn = false;
        }else{
            nearMode.isOn = true;
            middleMode.isOn = false;
            farMode.isOn = false;
        }
	}
}
