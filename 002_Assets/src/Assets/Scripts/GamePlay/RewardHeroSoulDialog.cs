/*
 * Popup announcing gained hero souls. SetContent does nothing, and keeps the previous callback,
 * when the id has no hero-soul entry. Closing hides the page, then runs the stored callback once
 * and clears it.
 */
using UnityEngine;

using SLGSanGuo.DataClass;

public class RewardHeroSoulDialog : BaseUI 
{
	public System.Action closeCallback;
	
	public HeroSoulIconItem heroSoulIconItem;
	public UILabel heroNameLabel;
	public UILabel gainLabel;
	
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
	}
	
	public void SetContent(HeroId whichId, int gainedCount, System.Action closeCallback = null)
	{
		if(!GameSystem.HeroSouls.ContainsKey(whichId))
		{
			return;
		}
		
		this.closeCallback = closeCallback;
		SetPageVisible(true, 0, 0);
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_resource);
		
		heroSoulIconItem.RefreshHeroSoulIcon(whichId);
		// The message takes the gained count and the soul name, while the name label comes from
		// the hero table.
		gainLabel.text = string.Format(LocalizationTool.GetText("gain_random_hero_soul_"), gainedCount, GameSystem.HeroSouls[whichId].NameText);
		heroNameLabel.text = GameSystem.Heros[whichId].NameText;
	}
	
	public void CloseOnClick()
	{
		SetPageVisible(false, 0, 0);
		if(closeCallback != null)
		{
			closeCallback();
		}
		closeCallback = null;
	}
}
