/*
 * Shows the VIP page: a horizontal, centring scroll of one info panel per VIP level above 0, the
 * player's experience progress towards the next level, and gift claiming. Init builds the panels
 * from Player.VipGiftDict sorted by level and subscribes to experience changes. Opening the page
 * jumps to the player's own level without animation; arrow buttons and drag centring then move
 * between panels, and OnCenterOn updates the arrow state. Gift claims go to the server and are
 * marked as gained only when the reply succeeds.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class VipUI : BaseUI
{
	public UILabel currentVipLabel;
	public UILabel nextVipLabel;

	public UILabel sliderValueLabel;
	public UISprite sliderForegroundSprite;
	public UISlider slider;

	public UILabel tipLabel1;
	public UILabel tipLabel2;
	public UISprite tipSprite3;
	public UILabel tipLabel4;
	public UILabel tipLabel5;

	public UICenterOnChild centerOnChild;
	public UIGrid grid;
	public UIScrollView scrollView;
	public ArrowIndicatorItem arrowIndicatorItem;
	
	private GameObject vipInfoItemPrefab;
	
	private List<VipInfoItem> itemList = new List<VipInfoItem>();
	private GameObject lastCenteredObject;
	
	private void Start()
	{
		UISystem.Instance.vipUI = this;

		// Recenters once before the page is hidden, so the centring component has a centred child
		// from the start.
		centerOnChild.Recenter();

		pageGameObject.SetActive(false);
	}

	public void Init()
	{
		InitAllVipItem();

		Player.Instance.Event_VipExpChanged += UpdateVipInfo;
		UpdateVipInfo();


		centerOnChild.onCenter += OnCenterOn;
	}

	private void InitAllVipItem()
	{
		vipInfoItemPrefab = Resources.Load("Prefab/VipInfoItem") as GameObject;

		foreach(var kvp in Player.VipGiftDict)
		{
			// Level 0 gets no panel, which is why SetPageVisible uses Vip - 1 as the panel index.
			if(kvp.Value.VipLevel <=0)
				continue;

			GameObject instance = NGUITools.AddChild(grid.gameObject, vipInfoItemPrefab);
			VipInfoItem item = instance.GetComponent<VipInfoItem>();
			item.Init(kvp.Value.VipLevel);
			itemList.Add(item);

			// Zero-padded names such as "007" make the grid's child order match the level order.
			instance.name = string.Format("{0:000}",kvp.Value.VipLevel);
		}

		itemList.Sort(SortByLevel);

		grid.Reposition();
		scrollView.ResetPosition();
	}

	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		if(visible)
		{
			if(Player.Vip>0)
			{
				// Relies on panel i holding level i + 1, which holds when the levels above 0 run
				// 1, 2, 3 and so on without gaps; e.g. VIP 3 centres itemList[2].
				int index = Player.Vip - 1;

				CenterOnItemImmediately(itemList[index]);
				arrowIndicatorItem.UpdateArrow(index>0, index<itemList.Count-1);
			}
			else
			{
				CenterOnItemImmediately(itemList[0]);
				arrowIndicatorItem.UpdateArrow(false, true);
			}
		}
	}

	private void CenterOnItemImmediately(VipInfoItem whichItem)
	{
		// Moves the panel and its clip offset by the same x in opposite directions, so the view
		// lands on the item at once with no spring motion, and then lets the centring component
		// settle on it.
		scrollView.panel.clipOffset = new Vector2(whichItem.gameObject.transform.localPosition.x, 0);
		scrollView.panel.transform.localPosition = new Vector3(-whichItem.gameObject.transform.localPosition.x, 
		                                                    scrollView.panel.transform.localPosition.y, 
		                                                    scrollView.panel.transform.localPosition.z);
		centerOnChild.Recenter();
	}

	public void ButtonLeftOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		VipInfoItem item = centerOnChild.centeredObject.GetComponent<VipInfoItem>();

		int index = itemList.IndexOf(item);

		if(index>0)
		{
			// Starts an animated centring on the previous panel; nothing happens on the first one.
			centerOnChild.CenterOn(itemList[index-1].transform);
		}
	}

	public void ButtonRightOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		VipInfoItem item = centerOnChild.centeredObject.GetComponent<VipInfoItem>();
		
		int index = itemList.IndexOf(item);
		
		if(index<itemList.Count - 1)
		{
			centerOnChild.CenterOn(itemList[index+1].transform);
		}
	}

	private void OnCenterOn(GameObject currentCenterOnObject)
	{
		if(currentCenterOnObject == null)
		{
			return;
		}

		// When the centred panel changes, the inner scroll view of the one left behind is reset,
		// so it starts from its default position when the player comes back to it.
		if(lastCenteredObject != currentCenterOnObject)
		{
			if(lastCenteredObject != null)
			{
				//Reset UIScrollView Position

				lastCenteredObject.GetComponentInChildren<UIScrollView>().ResetPosition();
			}
			lastCenteredObject = currentCenterOnObject;
		}

		//Update ArrowIndicator
		List<Transform> childrenList = grid.GetChildList();
		Transform centeredTransform = currentCenterOnObject.transform;

		bool canLeft = true;
		bool canRight = true;
		// Arrows are judged from the grid's child order, not from itemList; the two agree because
		// the children are named by zero-padded level.
		if(centeredTransform == childrenList[0])
		{
			canLeft = false;
		}
		if(centeredTransform == childrenList[childrenList.Count-1])
		{
			canRight = false;
		}

		arrowIndicatorItem.UpdateArrow(canLeft, canRight);
	}

	public void ButtonCloseOnClick()
	{
		SetPageVisible(false);
	}

	public void ButtonGoRechargeOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		SetPageVisible(false);
		UISystem.Instance.rechargeUI.SetPageVisible(true);
	}

	//Sort by Vip Level
	private int SortByLevel(VipInfoItem a, VipInfoItem b)
	{
		return a.VipLevel - b.VipLevel;
	}

	private void UpdateVipInfo()
	{
		currentVipLabel.text = string.Format("VIP{0}", Player.Vip);

		int currentVipExp;
		int nextVipExp;

		// Not at the top level yet. The slider is total experience over the next level's
		// threshold, e.g. 150 of 500 gives 0.3 and "150/500", with 350 shown as still needed.
		if(Player.Vip < DataManager.GetVipDatas().list.Count - 1)
		{
			currentVipExp = DataManager.GetVipData(Player.Vip).VIPExp;
			nextVipExp = DataManager.GetVipData(Player.Vip + 1).VIPExp;

			nextVipLabel.gameObject.SetActive(true);
			nextVipLabel.text = string.Format("VIP{0}", Player.Vip + 1);
			slider.value = Player.VipExp / Convert.ToSingle(nextVipExp);
			sliderValueLabel.text = string.Format("{0}/{1}", Player.VipExp, nextVipExp);


			tipLabel2.gameObject.SetActive(true);
			tipSprite3.gameObject.SetActive(true);
			tipLabel4.gameObject.SetActive(true);
			tipLabel5.gameObject.SetActive(true);

			tipLabel1.text = LocalizationTool.GetText("to_recharge");
			tipLabel2.text = (nextVipExp - Player.VipExp).ToString();

		}
		else
		{
			// At the top level the bar is full and shows the level's own threshold on both sides.
			currentVipExp = DataManager.GetVipData(Player.Vip).VIPExp;
			nextVipExp = 0;
			
			nextVipLabel.gameObject.SetActive(false);

			slider.value = 1;
			sliderValueLabel.text = string.Format("{0}/{1}", currentVipExp, currentVipExp);

			tipLabel2.gameObject.SetActive(false);
			tipSprite3.gameObject.SetActive(false);
			tipLabel4.gameObject.SetActive(false);
			tipLabel5.gameObject.SetActive(false);

			tipLabel1.text = LocalizationTool.GetText("already_vip_max");
		}
	}

	public void GainVipGift(int viplevel)
	{
		bool isGainable = true;
		// A request is sent only for an unclaimed gift at or below the player's VIP level;
		// otherwise the call does nothing.
		if(Player.VipGiftDict[viplevel].Gained)
		{
			isGainable = false;
		}
		
		if(viplevel > Player.Vip)
		{
			isGainable = false;
		}
		
		if(isGainable)
		{
			NetworkManager.GainVipGift(viplevel, GainVipGiftCallback);
		}
	}

	private void GainVipGiftCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GainVipGiftCallback --------------- with code:{0} data:{1}",code,data));

		if(NetworkManager.CODE_OK == code)
		{
			// The level comes from the reply, not from the request, and is marked as claimed
			// before the reward dialog is built.
			Player.VipGiftDict[Convert.ToInt32(data["vip"])].Gained = true;

			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(data["reward"] as JsonObject,false,false,false));
		}
	}
}
