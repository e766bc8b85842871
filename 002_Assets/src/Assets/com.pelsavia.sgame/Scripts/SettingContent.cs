/*
 * Settings page with four toggles: music, sound, and two graphics options on Player. Start sets
 * each button's pressed state from the current setting. Each click flips both the button and its
 * setting, so the two stay matched only because they start matched. Music and sound mute states
 * are also saved through PlayerProfile, while the graphics flags are only assigned on Player here.
 */
using UnityEngine;

public class SettingContent : MonoBehaviour {
    
    public TweenAlpha title;
    public TweenPosition rollerUp;
    public TweenPosition rollerDown;
    public UIButtonState musicButton;
    public UIButtonState soundButton;
    public UIButtonState pmButton;
    public UIButtonState sunShineButton;
    
    public GameObject page;

	// Use this for initialization
	void Start () {
        // Pressed means enabled, so the mute flags are inverted.
        this.musicButton.Press = !SoundSystem.Instance.MusicMute;
        this.soundButton.Press = !SoundSystem.Instance.SoundMute;
        this.pmButton.Press = Player.EnableGraphicPM;
        this.sunShineButton.Press = Player.EnableGraphicSunShine;
	}

    public void SetPageVisible(bool flag)
    {
        page.SetActive(flag);
    }
	
    /// <summary>
    /// Rewinds the title fade and both roller slides, sets ease-out on the rollers, and plays all
    /// three forward.
    /// </summary>
    private void StartAnimation()
    {
        title.ResetToBeginning();
        rollerUp.ResetToBeginning();
        rollerDown.ResetToBeginning();

        rollerUp.method = UITweener.Method.EaseOut;
        rollerDown.method = UITweener.Method.EaseOut;

        title.PlayForward();
        rollerDown.PlayForward();
        rollerUp.PlayForward();
    }
    
    public void ButtonMusicOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        this.musicButton.Press = !this.musicButton.Press;
        // The saved value is read back after the flip, so the stored state is the new one.
        SoundSystem.Instance.MusicMute = !SoundSystem.Instance.MusicMute;
        PlayerProfile.SaveMusicMute(SoundSystem.Instance.MusicMute);
    }

    public void ButtonSoundOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        this.soundButton.Press = !this.soundButton.Press;
      
        SoundSystem.Instance.SoundMute = !SoundSystem.Instance.SoundMute;
        PlayerProfile.SaveSoundMute(SoundSystem.Instance.SoundMute);
    }
    
    public void ButtonPMOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        this.pmButton.Press = !this.pmButton.Press;
        Player.EnableGraphicPM = !Player.EnableGraphicPM;
    }
    
    public void ButtonSunShineOnCLick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        this.sunShineButton.Press = !this.sunShineButton.Press;
        Player.EnableGraphicSunShine = !Player.EnableGraphicSunShine;
    }
        
    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }
}
