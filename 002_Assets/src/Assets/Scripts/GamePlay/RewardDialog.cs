/*
 * Reward popup. SetContent recycles the previous rows, adds one pooled GiftBagItem per reward to
 * the grid and stores the confirm and close callbacks. Rows move between giftBagItemList under the
 * grid and a queue parked under the recycle transform. Both callbacks get the converted-hero tip
 * appended, so heroes turned into souls are announced whichever way the player leaves. Confirm and
 * close hide the page and effects and run their callback once.
 */
using UnityEngine;
using GOLib.Common;
using System.Collections;
using SLGSanGuo.DataClass;
using System.Collections.Generic;

public class RewardDialog : BaseUI 
{
	public UILabel titleLabel;
	public UIGrid itemList;
	public GameObject redButton;
	public GameObject grayButton;
	public UILabel buttonLabel;
	public UILabel buttonLabelGray;
	
	System.Action confirmCallback;
	System.Action closeCallback;
	
	GameObject giftDataItemPrefab;
	
	List<GiftBagItem> giftBagItemList = new List<GiftBagItem>(4);
	Queue<GiftBagItem> recycledGiftBagItemQueue = new Queue<GiftBagItem>(4);
	
	public GameObject starVFX;
	
	public TextRiseUpSubVFX textRiseUpVFX;
	
	public Transform recycle;
	
	/// <summary>
	/// This is read only when a callback fires, so it reflects the most recent SetContent.
	/// </summary>
	private List<ConvertedHeroSoulData> mConvertedHeroSoulList = null;
	
	void Start () 
	{
		if(giftDataItemPrefab == null)
		{
			giftDataItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
		}
		
		// The rising-text effect is initialized once, set to double speed and kept hidden until
		// PlayTextAnimation runs.
		textRiseUpVFX.Init();
		textRiseUpVFX.SpeedFactor = 2;
		textRiseUpVFX.gameObject.SetActive(false);
		
		starVFX.SetActive(false);
	}
	
	public void Init()
	{
		buttonLabel.text = LocalizationTool.GetText("confirm");
		buttonLabelGray.text = LocalizationTool.GetText("confirm");
	}

	public void SetContent(string titleText, string buttonText, RewardDataObject rewardDatasObject, System.Action pConfirmCallback, System.Action pCloseCallback)
    {
        confirmCallback = pConfirmCallback;
        closeCallback = pCloseCallback;
		mConvertedHeroSoulList = null;
		
		RemoveAllGiftBagItems();
		titleLabel.text = titleText;
		
		foreach(RewardData gift in rewardDatasObject.rewardList)
		{
			GiftBagItem newGiftBag = AddRewardItem();
			newGiftBag.Init(gift.id, gift.type, gift.num);
			itemList.Reposition();
		}

		RefreshConfirmButton(buttonText);
		
		mConvertedHeroSoulList = rewardDatasObject.convertedHeroSoulList;
		// Using += on a null delegate yields only the tip method, so the tip still appears when
		// the caller passed no callbacks. Otherwise the tip runs after the caller's callback.
		confirmCallback += ShowHeroConvertToHeroSoulTipIfNeed;
		closeCallback += ShowHeroConvertToHeroSoulTipIfNeed;
    }
	
	void ShowHeroConvertToHeroSoulTipIfNeed()
	{
		ShowHeroConvertToHeroSoulTip(mConvertedHeroSoulList);
	}

	public void ShowHeroConvertToHeroSoulTip(List<ConvertedHeroSoulData> whichDataList)
	{
		// Null or empty lists show nothing. Names are joined as bracketed entries, each followed
		// by a space, so two heroes give "[A] [B] ".
		if(whichDataList != null &&  whichDataList.Count > 0)
		{
			string tipText = string.Empty;
			string ownedHeroNames = string.Empty;
			for(int i=0; i<whichDataList.Count; i++)
			{
				ownedHeroNames += string.Format("[{0}] ", GameSystem.Heros[whichDataList[i].heroId].NameText);
			}
			tipText = string.Format(LocalizationTool.GetText("owned_hero_convert_to_soul_"), ownedHeroNames);
			UISystem.ShowDialog(tipText, null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
		}
	}
	
	public GiftBagItem AddRewardItem()
	{
		GiftBagItem newGiftBagItem;
		if(recycledGiftBagItemQueue.Count > 0)
		{
			newGiftBagItem = recycledGiftBagItemQueue.Dequeue();
			newGiftBagItem.transform.parent = itemList.transform;
		}
		else
		{
			GameObject newGfitBagItemObject = NGUITools.AddChild(itemList.gameObject, giftDataItemPrefab);
			newGiftBagItem = newGfitBagItemObject.GetComponent<GiftBagItem>();
		}
		
		// Reused rows and new rows are both tracked, so RemoveAllGiftBagItems can recycle them.
		giftBagItemList.Add(newGiftBagItem);
		return newGiftBagItem;
	}
	
	public void RemoveAllGiftBagItems()
	{
		foreach(GiftBagItem giftBagItem in giftBagItemList)
		{
			recycledGiftBagItemQueue.Enqueue(giftBagItem);
			// Parking a row under recycle takes it out of the grid's layout without destroying it.
			giftBagItem.transform.parent = recycle;
		}
		
		giftBagItemList.Clear();
	}
	
	public void RefreshConfirmButton(string buttonText)
	{
		// Only the red button's label changes; the gray label keeps the text set in Init.
		buttonLabel.gameObject.SetActive(true);
		buttonLabel.text = buttonText;
	}

	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
	}
	
	public void PlayStartVFX()
	{
		starVFX.SetActive(true);
	}
	
	public void PlayTextAnimation(string textStr)
	{
		textRiseUpVFX.gameObject.SetActive(true);
		textRiseUpVFX.SetText(textStr);
		textRiseUpVFX.SetTextColor(TextRiseUpVFX.PositiveColor);
		textRiseUpVFX.PlayAnimation();
	}
	
	public void ConfirmButtonOnClick() 
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		pageGameObject.SetActive(false);
		starVFX.SetActive(false);
		textRiseUpVFX.gameObject.SetActive(false);
		
		if(confirmCallback != null)
		{
			confirmCallback();
			// The callback is cleared after it runs, so a repeated click cannot fire it again.
			confirmCallback = null;
		}
	}
	
	/// <summary>
	/// Hides the page without running any callback.
	/// </summary>
	public void GrayConfirmButtonOnClick() 
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		pageGameObject.SetActive(false);
		starVFX.SetActive(false);
		textRiseUpVFX.gameObject.SetActive(false);
	}
	
	public void CloseButtonOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		pageGameObject.SetActive(false);
		starVFX.SetActive(false);
		textRiseUpVFX.gameObject.SetActive(false);
		
		if (closeCallback != null)
        {
            closeCallback();
            closeCallback = null;
        }
	}
}
