/*
 * Slot showing a chosen hero's portrait and name. With no hero assigned, both are hidden, and
 * clicking a filled slot passes its hero to heroChoosingUI.TrySelectOneMoreHero.
 */
using UnityEngine;

public class SelectedHeroItem : MonoBehaviour {
	public UITexture heroTexture;
	public UILabel heroNameLabel;
	private HeroChoosingIntermediate mHeroChoosingIntermediate;
	/// <summary>
	/// Assigning refreshes the slot at once; Start refreshes it again for a value set before the
	/// object started.
	/// </summary>
	public HeroChoosingIntermediate HeroChoosingIntermediate
	{
		get
		{
			return mHeroChoosingIntermediate;
		}
		set
		{
			mHeroChoosingIntermediate = value;
			UpdateAll();
		}
	}

	// Use this for initialization
	void Start () {
		UpdateAll();
	}
	
	void UpdateAll()
	{
		if(mHeroChoosingIntermediate == null)
		{
			heroTexture.gameObject.SetActive(false);
			heroNameLabel.gameObject.SetActive(false);
		}
		else
		{
			heroTexture.gameObject.SetActive(true);
            heroNameLabel.gameObject.SetActive(true);
            Hero.LoadHeroImageScalable(mHeroChoosingIntermediate.Hero.SpriteNameText, heroTexture, false, 1.0f);
			heroNameLabel.text = mHeroChoosingIntermediate.Hero.NameText; 
            
            // Turning the texture object off and on again re-runs its disable and enable callbacks
            // after the new image is loaded.
            heroTexture.gameObject.SetActive(false);
            heroTexture.gameObject.SetActive(true);
		}
	}
	
	public void ItemOnClick()
	{
        if(this.HeroChoosingIntermediate != null)
        {
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press); 
			UISystem.Instance.heroChoosingUI.TrySelectOneMoreHero(this.HeroChoosingIntermediate, false);
		}
	}
}
