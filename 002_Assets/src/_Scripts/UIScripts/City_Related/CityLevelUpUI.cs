/*
 * Shows a city level-up panel or its preview. ShowCityLevelUpContent records which mode was asked
 * for, makes the page visible and fills the title. It also fills the unlocked building and soldier
 * slots and three "old -> new" limit labels from the data for cityLevel and cityLevel - 1, then
 * slides the bottom scroll open. Closing with the button hides the page and raises
 * Event_Page_Close only if the last opening was a real level-up. Tutorial steps advance when the
 * panel opens and when it leaves the UI queue.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;

public class CityLevelUpUI : BaseUI
{
	
	
	
	public GameObject scrollTop;
	public GameObject scrollBottom;

	
	public UILabel titleLabel;
	public UILabel subCityMaxLabel;
	public UILabel heroSlotMaxlabel;
	public UILabel armySoldierMaxLabel;

	public SimpleBuildingItem[] buildingItems;
	public SimpleSoldierItem[] soldierItems;

	
	public UIGrid unlockBuildingGrid;
	public UIGrid unlockSoldierGrid;

	
	public ParticleSystem vfxStar;

	[HideInInspector]
	public Action Event_Page_Close;

	bool isCloseAniamtionPlaying = false;
	/// <summary>
	/// Starts true, so Event_Page_Close cannot fire until a non-preview opening has happened.
	/// </summary>
	bool isLastOpenPreview       = true;

	void Start()
	{
		// Registers this panel with UISystem and keeps the page hidden until
		// ShowCityLevelUpContent is called.
		UISystem.Instance.cityLevelUpUI = this;

		this.pageGameObject.SetActive(false);

		this.Event_QuitQueue += this.HandleThisQuitQueue;
	}

	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);

		if (visible) {
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_page_1);
		} else {
			this.isCloseAniamtionPlaying = false;
		}
	}

	/// <summary>
	/// 外部调用，显示设施升级预览窗口
	/// </summary>
	/// <param name="cityLevel">目标等级</param>
	/// <param name="isPreview">预览or升级</param>
	public void ShowCityLevelUpContent(int cityLevel, bool isPreview)
	{
		this.isLastOpenPreview         = isPreview;

		this.SetPageVisible (true);

		//目标等级属性
		CityLevelData cityPrevData = DataManager.GetCityLevelData (cityLevel);
		//上一等级属性
		CityLevelData cityNextData = DataManager.GetCityLevelData (cityLevel - 1);


		if (isPreview) {
			this.titleLabel.text  = string.Format ("{0}({1})", City.GetCityLevelNameText (cityLevel), LocalizationTool.GetText ("preview"));
			this.vfxStar.gameObject.SetActive (false);
		} else { 
			this.titleLabel.text  = City.GetCityLevelNameText (cityLevel);
			this.vfxStar.gameObject.SetActive (true);
			this.vfxStar.Play();
		}


		int count = 0;
		foreach(var item in buildingItems){
			item.gameObject.SetActive(false);
		}
		// Slots are filled in order from index 0, so buildingItems must have at least as many
		// entries as the unlock list.
		foreach(int id in cityPrevData.UnlockBuildingArray) {
			buildingItems[count].Building = GameSystem.Buildings[(BuildingId)id];
			buildingItems[count].gameObject.SetActive(true);
			count ++;
		}
		// A grid with more than two children uses 204-wide cells instead of 306-wide cells.
		if( this.unlockBuildingGrid.GetChildList().Count > 2)
			this.unlockBuildingGrid.cellWidth = 204;
		else
			this.unlockBuildingGrid.cellWidth = 306;
		this.unlockBuildingGrid.repositionNow = true;


		count = 0;
		foreach(var item in soldierItems){
			item.gameObject.SetActive(false);
		}
		foreach(int id in cityPrevData.UnlockSoldierArray) {
			// A zero id leaves its slot hidden but still advances count, so later soldiers keep
			// their list positions.
			if(id != 0){
				soldierItems[count].Soldier = GameSystem.Soldiers[(SoldierId)id];
				soldierItems[count].gameObject.SetActive(true);
			}
			count ++;
		}
		if( this.unlockSoldierGrid.GetChildList().Count > 2)
			this.unlockSoldierGrid.cellWidth = 204;
		else
			this.unlockSoldierGrid.cellWidth = 306;
		this.unlockSoldierGrid.repositionNow = true;


		// cityNextData holds the level below the target, so each label reads "lower -> target".
		// Example: SubcityLimit 3 and 5 with SubPlus 1 gives "4 -> [0cfe3f]5[-]". The colour tag
		// is added only when the value rises.
		int cityPrevLimit = cityPrevData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus;
		int cityNextLimit = cityNextData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus;
		subCityMaxLabel.text       = string.Format ("{0} -> {1}", cityNextLimit, (cityPrevLimit > cityNextLimit ? string.Format("[0cfe3f]{0}[-]", cityPrevLimit) : cityPrevLimit.ToString()));

		heroSlotMaxlabel.text      = string.Format ("{0} -> {1}", cityNextData.DeployLimit, (cityPrevData.DeployLimit > cityNextData.DeployLimit ? string.Format("[0cfe3f]{0}[-]", cityPrevData.DeployLimit) : cityPrevData.DeployLimit.ToString()));
		armySoldierMaxLabel.text   = string.Format ("{0} -> {1}", cityNextData.SoldierLimit, (cityPrevData.SoldierLimit > cityNextData.SoldierLimit ? string.Format("[0cfe3f]{0}[-]", cityPrevData.SoldierLimit) : cityPrevData.SoldierLimit.ToString()));

		//执行展开动画
		PlayExpandAnimation ();
	}


	/// <summary>
	/// 播放展开动画
	/// </summary>
	private void PlayExpandAnimation()
	{
		this.gameObject.SetActive (true);
		// Puts the bottom scroll at the top scroll's height, then tweens it for one second to the
		// mirrored height. A top at y 200 sends the bottom from 200 to -200.
		scrollBottom.transform.localPosition = new Vector3 (scrollBottom.transform.localPosition.x, scrollTop.transform.localPosition.y, scrollBottom.transform.localPosition.z);
		Vector3 movePostion    = scrollTop.transform.localPosition;
		movePostion.y          = -movePostion.y;

		TweenPosition OpenEffect = TweenPosition.Begin (scrollBottom, 1f, movePostion);
		OpenEffect.method        = UITweener.Method.EaseOutBack;
		// The finish callback is added as one-shot. It is also called at once below, so the
		// tutorial check does not wait for the tween.
		EventDelegate.Add(OpenEffect.onFinished, this.OnOpenAnimationFinished, true);

		this.OnOpenAnimationFinished();
	}

	/// <summary>
	/// 关闭动画
	/// </summary>
	private void PlayCollapseAnimation()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_page_3);
		// SetPageVisible(false) runs before OnCloseAnimationFinished, so the page is already
		// hidden when Event_Page_Close fires.
		this.gameObject.SetActive (false);
		this.SetPageVisible (false);

		this.OnCloseAnimationFinished ();
	}

	#region event handler

	/// <summary>
	/// 关闭按钮点击
	/// </summary>
	public void ButtonCollapseOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		this.PlayCollapseAnimation();
	}

	/// <summary>
	/// 操作队列触发
	/// </summary>
	/// <param name="cityUI">退出队列的页面</param>
	private void HandleThisQuitQueue(BaseUI cityUI)
	{
		// Leaving the UI queue advances the tutorial only at its two close-level-up steps.
		if(TutorialManager.CurrentIndex == TutorialManager.Index_CloseCityLevelUp
			|| TutorialManager.CurrentIndex == TutorialManager.Index_CloseCityLevelUpAgain)
		{
			TutorialManager.NextStep ();
		}
	}

	#endregion

	#region tutorial

	void OnOpenAnimationFinished()
	{
		// Opening advances the tutorial only at its two view-level-up steps.
		if(TutorialManager.CurrentIndex == TutorialManager.Index_ViewCityLevelUp
			|| TutorialManager.CurrentIndex == TutorialManager.Index_ViewCityLevelUpAgain)
		{
			TutorialManager.NextStep ();
		}
	}

	void OnCloseAnimationFinished()
	{
		// A preview opening, or a null delegate, closes without notifying listeners.
		if (!this.isLastOpenPreview && this.Event_Page_Close != null) {
			Event_Page_Close();
		}
	}

	#endregion
}
