/*
 * Drives the workshop screen. It has a produce side with equipment and book grids and a stock side
 * with prop, equipment, hero-soul and other grids, all inside two scroll views. Init builds the
 * grid items from the GameSystem collections, and game events add more items later. Two
 * dictionaries keyed by ResourceId stop an id from getting a second item. When WorkShop reports a
 * changed equipment count, the save dialog opens and one of 20 pooled sprites drops in. Confirming
 * or cancelling the dialog tweens all pooled sprites away and lets the pool be reused from the
 * first slot.
 */
using UnityEngine;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using System;
using GOLib.Tool;


//工造坊界面
public class WorkShopUI : BaseUI
{
	/// <summary>
	/// Distance each pooled sprite tweens: down when it drops, up when sent back, left when
	/// collected; also the base of each sprite's start height.
	/// </summary>
	public const int WORKER_OFFSET = 600;
	public const float ARMY_MOVE_SPEED = 200f;
	/// <summary>
	/// Size of the sprite pool; AddNewEquipAnim ignores calls once this many have dropped, until
	/// ResetWorkerAnim sets the index back to zero.
	/// </summary>
	public const int WORKER_COUNT_MAX = 20;
	public UIButtonStateEx produceButton;
	public UIButtonStateEx stockButton;
	public UIButtonStateEx produceEquipmentTabButton; 		//生产装备按钮状态
	public UIButtonStateEx produceBookTabButton; 			//生产书籍按钮状态
	public UIButtonStateEx stockPropTabButton;				//库存道具按钮状态
	public UIButtonStateEx stockEquipmentTabButton;			//库存装备按钮状态
	public UIButtonStateEx stockHeroSoulsTabButton;			//库存武将碎片按钮状态
	public UIButtonStateEx stockOthersTabButton;			//库存其他资源按钮状态
	
	/// <summary>
	/// Parent that recycled stock items are moved under while they wait in the reuse pool.
	/// </summary>
	public Transform recycle;
	public ConsumableDetailDialog detailDialog;
	
	public GameObject topScene;
	
	//生产资源
	public GameObject producePage;                   		//生产资源物品面板
	public UIScrollView produceScrollView;              	//生产资源物品ScrollView
	public UIGrid produceEquipmentGrid;						//生产装备网格
	public UIGrid produceBookGrid;							//生产书网格
	
	//库存资源
	public GameObject stockPage;                     		//库存资源成品页签
	public UIScrollView stockScrollView;				    //库存资源成品ScrollView
	public UIGrid stockPropGrid;							//道具格网格
	public UIGrid stockEquipmentGrid;						//装备格网格
	public UIGrid stockHeroSoulGrid;						//武将碎片格网格
	public UIGrid stockOthersGrid;							//其他资源格网格
	
	/// <summary>
	/// Init copies each sprite's color, in list order, into qualityColorList on its first call
	/// only.
	/// </summary>
	public List<UISprite> qualityColorSpriteList = new List<UISprite>();
	[HideInInspector]
	public List<Color> qualityColorList = new List<Color>();
	
	private ItemTab currentTab;
	/// <summary>
	/// Produce tab that ButtonProduceOnClick returns to; SwitchTab sets it whenever a produce tab
	/// is shown.
	/// </summary>
	private ItemTab lastProdecuTab;					//上一次打开的工造坊“生产”标签类型
	private ItemTab lastStockTab = ItemTab.Stock_Prop;						//上一次打开的工造坊“库存”标签类型
	private List<EquipmentItem> produceEquipmentItemList = new List<EquipmentItem>();   		//生产页签的装备列表
	private List<EquipmentItem> produceBookItemList = new List<EquipmentItem>();				//生产页签的书籍列表
	private List<PropResourceItem> stockPropItemList = new List<PropResourceItem>();			//库存页签的道具物品列表
	private List<PropResourceItem> stockEquipmentItemList = new List<PropResourceItem>();		//库存页签的装备物品列表
	private List<PropResourceItem> stockHeroSoulItemList = new List<PropResourceItem>();		//库存页签的武将碎片物品列表
	private List<PropResourceItem> stockOthersItemList = new List<PropResourceItem>();			//库存页签的其他物品列表
	/// <summary>
	/// Pool of detached stock items; AddPropResourceItem takes from the front before creating new
	/// ones.
	/// </summary>
	private List<PropResourceItem> recycledPropResourceItemList = new List<PropResourceItem>();
	private GameObject equipmentItemPrefab;
	private GameObject propResourceItemPrefab;
	private GameObject equipmentAnimPrefab;

	/// <summary>
	/// Ids already given a produce item; only the keys matter, and every value stored is true.
	/// </summary>
	private Dictionary<ResourceId, bool> mExistedProduceResourceDict = new Dictionary<ResourceId, bool>();
	/// <summary>
	/// Ids that currently have a stock item; RecyclePropResourceItem removes an id so that it can
	/// be added again.
	/// </summary>
	private Dictionary<ResourceId, bool> mExistedStockResourceDict = new Dictionary<ResourceId, bool>();
	/// <summary>
	/// Maps a warbook resource id to the research that yields it, so a book is only offered once
	/// its research is finished.
	/// </summary>
	private Dictionary<ResourceId, ArmyAcademyResearch> mBookIdToArmyResearchDict = new Dictionary<ResourceId, ArmyAcademyResearch>();

	private bool isFirstInit = true;  //是否初次初始化
	private bool isFirstOpenPage = true;
	/// <summary>
	/// Scroll view's local position at Start; JumpToSpecificItem adds it so the chosen item lands
	/// where the first one starts.
	/// </summary>
	private Vector3 panelOffset;
	/// <summary>
	/// Set by OnCityLevelChanged and counted down to zero by NewProducedEquipmentItemAnimation on
	/// the next switch to the equipment tab.
	/// </summary>
	private int newEquipCount = 0;
	
	//武将到掉装备物品动画部分
	private Vector3 workerPos = new Vector3();
	private List<GameObject> workerAnims = new List<GameObject>(WORKER_COUNT_MAX);
	/// <summary>
	/// Drop heights, one per pooled sprite, sorted from highest to lowest after creation.
	/// </summary>
	private List<int> workerPosY = new List<int>(WORKER_COUNT_MAX);
	/// <summary>
	/// Next pool slot to drop; it only grows until ResetWorkerAnim.
	/// </summary>
	private int workerPosYIndex = 0;
	/// <summary>
	/// Horizontal range for a sprite's random start x, set in InitWorkerAnim.
	/// </summary>
	private int appearRangeMin = 0;
	private int appearRangeMax = 0;

	public static WorkShopUI instance = null;

	public List<EquipmentItem> ProduceEquipmentItemList
	{
		get
		{
			return produceEquipmentItemList;
		}
	}

	
	// Use this for initialization
	void Start () 
	{
		UISystem.Instance.workshopUI = this;
		
		pageGameObject.SetActive(false);
		detailDialog.gameObject.SetActive(false);
		
		produceScrollView.ResetPosition();
		stockScrollView.ResetPosition();
		
		// Captured after ResetPosition so the offset is the scroll view's resting position.
		panelOffset = produceScrollView.transform.localPosition;
		
		if(null == equipmentItemPrefab)
			equipmentItemPrefab = Resources.Load("Prefab/EquipmentItem") as GameObject;
		
		if(null == propResourceItemPrefab)
			propResourceItemPrefab = Resources.Load("Prefab/PropResourceItem") as GameObject;
		
		producePage.SetActive(true);
		stockPage.SetActive(false);
		SwitchTab(ItemTab.Produce_Equipment);
	}

	/// <summary>
	/// The first call registers events, grid sorting and the sprite pool. Every call then runs the
	/// item builders, which skip ids already shown, so a repeated call only adds items for new
	/// resources.
	/// </summary>
	public void Init()
	{
		if (isFirstInit)
		{
			foreach (UISprite sprite in qualityColorSpriteList)
			{
				qualityColorList.Add(sprite.color);	
			}

			// -------------------------- 注册基础事件 -------------------------------
			// 装备产出/入库事件的响应
			WorkShop.Instance.Event_EquipCountChanged += EquipCountChanged;

			City.Instance.Event_LevelChanged += OnCityLevelChanged;

			// Hands the resource-sync event straight to WorkShop; this UI does not handle it
			// itself.
			GameSystem.Instance.Event_ResourceSyncFinished += WorkShop.Instance.ResumeChangeAfterResourceSync;

			// 装备按id从小到大排
			produceEquipmentGrid.sorting = UIGrid.Sorting.Custom;
			produceEquipmentGrid.onCustomSort = SortById;
			
			// 书页也是一样
			produceBookGrid.sorting = UIGrid.Sorting.Custom;
			produceBookGrid.onCustomSort = SortById;
			
			// 武将碎片按品质从大到小排
			stockHeroSoulGrid.sorting = UIGrid.Sorting.Custom;
			stockHeroSoulGrid.onCustomSort = SortByQuality;
			
			InitWorkerAnim();

			WorkShop.Instance.InitEventRegister();
			
			// Leaving the page collapses the main UI's resource items, which the produce tabs
			// expand.
			Event_QuitQueue += (BaseUI a) =>  { UISystem.Instance.mainUI.ExpandResourceItems(false); };
			
			isFirstInit = false;
		}

		InitPropResourceItems();
		InitProduceEquipmentItems();
	}

	// 重头开始播新一轮动画
	public void ResetEquipments()
	{
		// Lets each produce item restart its own state; CancelButtonOnClick calls this after
		// WorkShop drops the pending production.
		foreach(EquipmentItem item in produceEquipmentItemList) {
			item.Reset();
		}
	}

	//页签切换
	public void SwitchTab (ItemTab tab)
	{
		// Pending production is cancelled on every switch out of a stock tab, and on a produce tab
		// only when the target differs: Produce_Equipment to Produce_Equipment keeps it,
		// Produce_Equipment to Produce_Book cancels it.
		if (currentTab != ItemTab.Produce_Book && currentTab != ItemTab.Produce_Equipment)
		{
			CancelButtonOnClick();
		}
		else
		{
			if (currentTab == tab)
			{
			}
			else
			{
				CancelButtonOnClick();
			}
		}
		
		currentTab = tab;
		
		// Each case shows one page and one grid, presses the matching buttons, repositions the
		// grid, rewinds the scroll view and records the tab. Only the produce cases expand the
		// main UI's resource items.
		switch (tab)
		{
		case ItemTab.Produce_Equipment:
			producePage.SetActive(true);
			stockPage.SetActive(false);
			produceBookGrid.gameObject.SetActive(false);
			produceEquipmentGrid.gameObject.SetActive(true);
			produceButton.Press = true;
			stockButton.Press = false;
			produceBookTabButton.Press = false;
			produceEquipmentTabButton.Press = true;
			
			produceEquipmentGrid.Reposition();
			produceScrollView.ResetPosition();
			lastProdecuTab = ItemTab.Produce_Equipment;
			//新解锁装备播动话
			NewProducedEquipmentItemAnimation();
			UISystem.Instance.mainUI.ExpandResourceItems(true);
			break;
		case ItemTab.Produce_Book:
			producePage.SetActive(true);
			stockPage.SetActive(false);
			produceBookGrid.gameObject.SetActive(true);
			produceEquipmentGrid.gameObject.SetActive(false);
			produceButton.Press = true;
			stockButton.Press = false;
			produceBookTabButton.Press = true;
			produceEquipmentTabButton.Press = false;
			
			produceBookGrid.Reposition();
			produceScrollView.ResetPosition();
			lastProdecuTab = ItemTab.Produce_Book;
			UISystem.Instance.mainUI.ExpandResourceItems(true);
			break;
		case ItemTab.Stock_Equipment:
			producePage.SetActive(false);
			stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive(false);
			stockPropGrid.gameObject.SetActive(false);
			stockOthersGrid.gameObject.SetActive(false);
			stockEquipmentGrid.gameObject.SetActive(true);
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = true;
			
			stockEquipmentGrid.Reposition();
			stockScrollView.ResetPosition();
			lastStockTab = ItemTab.Stock_Equipment;
			
			UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_Others:
			producePage.SetActive(false);
			stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive(false);
			stockPropGrid.gameObject.SetActive(false);
			stockOthersGrid.gameObject.SetActive(true);
			stockEquipmentGrid.gameObject.SetActive(false);
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = true;
			stockEquipmentTabButton.Press = false;
			
			stockOthersGrid.Reposition();
			stockScrollView.ResetPosition();
			lastStockTab = ItemTab.Stock_Others;
			
			UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_HeroSoul:			
			producePage.SetActive(false);
			stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive(true);
			stockPropGrid.gameObject.SetActive(false);
			stockOthersGrid.gameObject.SetActive(false);
			stockEquipmentGrid.gameObject.SetActive(false);			
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = true;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = false;
			
			stockHeroSoulGrid.Reposition();
			stockScrollView.ResetPosition();
			lastStockTab = ItemTab.Stock_HeroSoul;
			UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_Prop:			
			producePage.SetActive(false);
			stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive(false);
			stockPropGrid.gameObject.SetActive(true);
			stockOthersGrid.gameObject.SetActive(false);
			stockEquipmentGrid.gameObject.SetActive(false);	
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = true;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = false;
			
			stockPropGrid.Reposition();
			stockScrollView.ResetPosition();
			lastStockTab = ItemTab.Stock_Prop;
			UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		}
	}

	/// <summary>
	/// Null or already shown resources are skipped. Otherwise a recycled item is reused before a
	/// new one is instantiated from the prefab, and the id is recorded so that a second call for it
	/// does nothing.
	/// </summary>
	private void AddPropResourceItem(GameObject whichGrid, List<PropResourceItem> whichList, Resource whichResource)
	{
		if(null == whichResource || mExistedStockResourceDict.ContainsKey(whichResource.Id))
			return;
		
		PropResourceItem script = null;
		if(recycledPropResourceItemList.Count > 0)
		{
			script = recycledPropResourceItemList[0];
			// A recycled item still sits under the recycle parent, so it has to be moved into the
			// target grid.
			script.transform.parent = whichGrid.transform;
			recycledPropResourceItemList.RemoveAt(0);
		}
		else
		{
			GameObject itemGO = NGUITools.AddChild(whichGrid, propResourceItemPrefab);
			script = itemGO.GetComponent<PropResourceItem>();
		}
		
		script.Resource = whichResource;
		// Names the object after the numeric id; a resource id of 42 gives an object named "42".
		script.gameObject.name = System.Convert.ToInt32(whichResource.Id).ToString();
		whichList.Add(script);
		mExistedStockResourceDict.Add(whichResource.Id, true);
	}

	/// <summary>
	/// The id has to be removed before Resource is cleared, because the lookup reads it through
	/// whichItem.Resource.
	/// </summary>
	public void RecyclePropResourceItem(PropResourceItem whichItem)
	{
		whichItem.transform.parent = recycle.transform;
		recycledPropResourceItemList.Add(whichItem);
		mExistedStockResourceDict.Remove(whichItem.Resource.Id);
		whichItem.Resource = null;
	}
	#region 库存排序
	public void MarkAsPropItemsChanged()
	{
		bool noLazyUpdate = true;
		// noLazyUpdate is always true, so each grid is flagged for repositioning exactly when it
		// is active in the hierarchy.
		stockPropGrid.repositionNow = stockPropGrid.gameObject.activeInHierarchy & noLazyUpdate;
		stockEquipmentGrid.repositionNow = stockEquipmentGrid.gameObject.activeInHierarchy & noLazyUpdate;
		stockHeroSoulGrid.repositionNow = stockHeroSoulGrid.gameObject.activeInHierarchy & noLazyUpdate;
		stockOthersGrid.repositionNow = stockOthersGrid.gameObject.activeInHierarchy & noLazyUpdate;
	}
	#endregion
	
	private void InitPropResourceItems()
	{
		//现在Equipment也是类型2
		foreach(KeyValuePair<ResourceId, Resource> pair in GameSystem.Resources)
		{
			// Type 2 goes to the stock equipment grid and types 4, 5 and 6 to the others grid; any
			// other type is left to the prop and hero-soul loops below or ignored.
			switch(pair.Value.ResourceData.ResourceType)
			{
			case 2:
				if(pair.Value.ResourceCount > 0)
				{
					AddPropResourceItem(stockEquipmentGrid.gameObject, stockEquipmentItemList, pair.Value);
				}
				// The handler is subscribed even at zero count, so an item appears later once the
				// count rises.
				pair.Value.Event_CountChanged += OnPropResourceCountChanged;
				break;
			case 4:
			case 5:
			case 6:
				if(pair.Value.ResourceCount > 0)
				{
					AddPropResourceItem(stockOthersGrid.gameObject, stockOthersItemList, pair.Value);
				}
				pair.Value.Event_CountChanged += OnPropResourceCountChanged;
				break;
			}
		}
		
		//Prop现在放在GameSystem.Props中
		foreach(KeyValuePair<PropId, Prop> pair in GameSystem.Props)
		{
			if(pair.Value.PropCount > 0)
			{
				AddPropResourceItem(stockPropGrid.gameObject, stockPropItemList, pair.Value.Resource);
			}
			pair.Value.Resource.Event_CountChanged += OnPropResourceCountChanged;
		}
		
		foreach(HeroSoul soul in GameSystem.HeroSouls.Values)
		{
			if(soul.Count > 0)
			{
				AddPropResourceItem(stockHeroSoulGrid.gameObject, stockHeroSoulItemList, soul.Resource);
			}
			soul.Resource.Event_CountChanged += OnPropResourceCountChanged;
		}
	}

	private void OnPropResourceCountChanged(Resource whichResource)
	{
		// Only adds items, when the count becomes positive for an id that has no item yet; a count
		// falling to zero does not remove anything here.
		if(whichResource.ResourceCount > 0 && !mExistedStockResourceDict.ContainsKey(whichResource.Id))
		{
			switch(whichResource.ResourceData.ResourceType)
			{
			case 2:
				AddPropResourceItem(stockEquipmentGrid.gameObject, stockEquipmentItemList, whichResource);
				break;
			case 4:
			case 5:
			case 6:
				AddPropResourceItem(stockOthersGrid.gameObject, stockOthersItemList, whichResource);
				break;
			// Type 9 goes to the prop grid and type 101 to the hero-soul grid, the same grids that
			// the Props and HeroSouls loops in InitPropResourceItems fill.
			case 9:
				AddPropResourceItem(stockPropGrid.gameObject, stockPropItemList, whichResource);
				break;
			case 101:
				AddPropResourceItem(stockHeroSoulGrid.gameObject, stockHeroSoulItemList, whichResource);
				break;
			}
		}
	}


	private void InitProduceEquipmentItems()
	{
		// Collects, across all soldiers, each research that names a warbook; a zero warbook is
		// skipped, and a later research with the same warbook overwrites an earlier one.
		foreach (KeyValuePair<SoldierId, Soldier> pair in GameSystem.Soldiers)
		{
			if (pair.Value.ResearchList != null)
			{
				for (int i = 0; i < pair.Value.ResearchList.Count; i++)
				{
					if (pair.Value.ResearchList[i].AcademyData.Warbook != 0)
						mBookIdToArmyResearchDict[(ResourceId)pair.Value.ResearchList[i].AcademyData.Warbook] = pair.Value.ResearchList[i];
				}
			}
		}

		foreach (KeyValuePair<ResourceId, Resource> pair in GameSystem.Resources)
		{
			// Unlocked type 2 resources become equipment items. Type 6 resources with a positive
			// ConsumeResource1 become books, either at once if they have no research or it is
			// finished, or later through OnArmyResearchStateChanged.
			if (pair.Value.ResourceData.ResourceType == 2 && pair.Value.Unlocked)
			{
				AddProduceEquipmentItem(produceEquipmentGrid.gameObject, produceEquipmentItemList, pair.Value);
			}
			else if (pair.Value.ResourceData.ResourceType == 6 && pair.Value.ResourceData.ConsumeResource1 > 0)
			{
				if (!mBookIdToArmyResearchDict.ContainsKey(pair.Key) || mBookIdToArmyResearchDict[pair.Key].State == ArmyAcademyResearchType.finished)
				{
					AddProduceEquipmentItem(produceBookGrid.gameObject, produceBookItemList, pair.Value);
				}
				else if (mBookIdToArmyResearchDict.ContainsKey(pair.Key) && mBookIdToArmyResearchDict[pair.Key].State != ArmyAcademyResearchType.finished)
				{
					mBookIdToArmyResearchDict[pair.Key].Event_StateChanged += OnArmyResearchStateChanged;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Unlike stock items these are never pooled: each new id instantiates a fresh prefab copy, and
	/// duplicate ids are ignored.
	/// </summary>
	private void AddProduceEquipmentItem(GameObject whichGrid, List<EquipmentItem> whichList, Resource whichResource)
	{
		if(null == whichResource || mExistedProduceResourceDict.ContainsKey(whichResource.Id))
			return;
		
		EquipmentItem script = null;
		
		GameObject itemGO = NGUITools.AddChild(whichGrid, equipmentItemPrefab);
		script = itemGO.GetComponent<EquipmentItem>();
		
		script.Equipment = whichResource;
		itemGO.name = System.Convert.ToInt32(whichResource.Id).ToString();
		whichList.Add(script);
		mExistedProduceResourceDict.Add(whichResource.Id, true);
	}

	/// <summary>
	/// Adds a produce item for a resource that is now unlocked, using the same type rules as
	/// InitProduceEquipmentItems but without the research check for books.
	/// </summary>
	private void OnResourceUnlocked(Resource whichResource)
	{
		if(whichResource.Unlocked)
		{
			if(whichResource.ResourceData.ResourceType == 2)
			{
				AddProduceEquipmentItem(produceEquipmentGrid.gameObject, produceEquipmentItemList, whichResource);
			}
			else if(whichResource.ResourceData.ResourceType == 6 && whichResource.ResourceData.ConsumeResource1 > 0)
			{
				AddProduceEquipmentItem(produceBookGrid.gameObject, produceBookItemList, whichResource);
			}
		}
	}

	/// <summary>
	/// Only type 2 ids from the new level's unlock list are added here, and ids missing from
	/// GameSystem.Resources are skipped. newEquipCount is then set for the animation on the next
	/// equipment tab switch.
	/// </summary>
	private void OnCityLevelChanged()
	{
		//添加装备/战书
		CityLevelData data = DataManager.GetCityLevelData(City.CityLevel);
		if(null != data && null != data.UnlockResourceArray)
		{
			for (int j = 0; j < data.UnlockResourceArray.Length; j++)
			{
				if (GameSystem.Resources.ContainsKey((ResourceId)data.UnlockResourceArray[j]) &&
				GameSystem.Resources[(ResourceId)data.UnlockResourceArray[j]].ResourceData.ResourceType == 2)
				{
					AddProduceEquipmentItem(produceEquipmentGrid.gameObject, produceEquipmentItemList, GameSystem.Resources[(ResourceId)data.UnlockResourceArray[j]]);
				}
			}
		}
		newEquipCount = GameSystem.ResourceUnlockState(City.CityLevel);
	}
	
	/// <summary>
	/// Adds the research's warbook to the book grid once it finishes; other states and a zero
	/// warbook do nothing.
	/// </summary>
	private void OnArmyResearchStateChanged(ArmyAcademyResearch research)
	{
		if (research == null)
			return;
		
		if (research.State == ArmyAcademyResearchType.finished)
		{
			if (research.AcademyData.Warbook != 0)
			{
				AddProduceEquipmentItem(produceBookGrid.gameObject, produceBookItemList, 
					GameSystem.Resources[(ResourceId)research.AcademyData.Warbook]);
			}
		}
	}
	
	/// <summary>
	/// On the first show the equipment tab is set before currentTab is re-applied. The second
	/// SwitchTab then targets the same produce tab, so it does not cancel production.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		
		if(visible)
		{
			//首次显示时在
			if(isFirstOpenPage)
			{
				SwitchTab(ItemTab.Produce_Equipment);
				isFirstOpenPage = false;
			}
			SwitchTab(currentTab);
		}
	}
	
	#region 装备产出动画
	
	/// <summary>
	/// Animates the last newEquipCount items, which assumes newly added equipment sits at the end
	/// of the list and that newEquipCount is at most its length. With 10 items and a count of 3,
	/// the index is Count - newEquipCount, giving items 7, 8 and 9 with delays 0.35, 0.70 and 1.05
	/// seconds, since i is raised before use.
	/// </summary>
	private void NewProducedEquipmentItemAnimation()
	{
		int i = 0;
		while(newEquipCount > 0)
		{
			EquipmentItem item = produceEquipmentItemList[produceEquipmentItemList.Count - 1 - newEquipCount + 1];

			i++;
			item.FadeInAnimation( i == 0 ? 0.2f : i * 0.35f );
			newEquipCount--;
		}
	}

	private void NewProducedBookItemAnimation()
	{
		
	}
	
	#endregion
	
	#region 按钮相关事件
	
	public void ConfirmButtonOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		WorkShop.Instance.UploadNewEquipToServer();
	}

	/// <summary>
	/// WorkShop drops the pending production first, then the produce items reset.
	/// </summary>
	public void CancelButtonOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		WorkShop.Instance.CancelProduceEquip();
		
		ResetEquipments();
	}
	
	/// <summary>
	/// Cancels before hiding, so closing never keeps unconfirmed production.
	/// </summary>
	public void CloseButtonOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		CancelButtonOnClick();
		SetPageVisible(false, 0, 1);
	}

	#region 保存对话框设置
	/// <summary>
	/// Handler for WorkShop's equipment-count event: updates the dialog, then drops one sprite for
	/// the resource.
	/// </summary>
	public void EquipCountChanged(ResourceId resId)
	{
		UpdateSaveDialogStateForEquip();
		AddNewEquipAnim(resId);
	}

	/// <summary>
	/// The save dialog stays open while WorkShop holds any new equipment and is hidden once none
	/// remain.
	/// </summary>
	public void UpdateSaveDialogStateForEquip()
	{
		if(WorkShop.Instance.newEquips.Count != 0) {
			// 打开
			UISystem.ShowSaveDialog(ComfirmSaveDialog);
		}
		else {
			// 关闭
			if(UISystem.Instance.saveDialog.IsVisible)
				UISystem.Instance.saveDialog.Show(false);
		}
	}

	/// <summary>
	/// Confirming uploads and slides every sprite left; declining cancels and sends every sprite
	/// back up.
	/// </summary>
	private void ComfirmSaveDialog(bool result)
	{
		if(result) {
			ConfirmButtonOnClick();
			
			// ====== 收集动画 =======
			AllEquipAnimCollect();
		}
		else {
			CancelButtonOnClick();
			
			// ====== 还原动画 =======
			AllEquipAnimBack();
		}
	}
	#endregion
	
	//根据GridId进行排序
	public int SortById(Transform a, Transform b)
    {
      // Negated difference, so ids 5 and 3 give -2 and the larger id is placed first.
      return -(Convert.ToInt32(a.GetComponent<EquipmentItem>().Equipment.Id) - Convert.ToInt32(b.GetComponent<EquipmentItem>().Equipment.Id));
    }
	
	//根据武将碎片品质进行排序
	public int SortByQuality(Transform a, Transform b)
    {
      // Same negation as SortById: quality 4 against 2 gives -2, so higher quality is placed
      // first.
      return -(a.GetComponent<PropResourceItem>().Resource.ResourceData.Quality- b.GetComponent<PropResourceItem>().Resource.ResourceData.Quality);
    }
	
	/// <summary>
	/// Matches by Resource reference and springs the produce scroll view to that item at strength
	/// 8; nothing happens if no item matches.
	/// </summary>
	public void JumpToSpecificItem(Resource resource)
	{
		foreach(EquipmentItem item in produceEquipmentItemList)
		{
			if(item.Equipment == resource)
			{
				SpringPanel.Begin(produceScrollView.gameObject, -item.transform.localPosition + panelOffset, 8f);
				break;
			}
		}
	}
	
	public void TabProduceEquipmentOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Produce_Equipment);
	}
	
	public void TabProduceBookOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Produce_Book);
	}
	
	public void TabStockPropOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Stock_Prop);
	}
	
	public void TabStockEquipmentOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Stock_Equipment);
	}
	
	public void TabStockHeroSoulsOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Stock_HeroSoul);
	}
	
	public void TabStockOthersOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SwitchTab(ItemTab.Stock_Others);
	}
	
	public void ButtonProduceOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Only acts when the produce side isn't already pressed, and then restores the last
		// produce tab.
		if(!produceButton.Press)
		{
			SwitchTab(lastProdecuTab);
		}
	}
	
	public void ButtonStockOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if(!stockButton.Press)
		{
			SwitchTab(lastStockTab);
		}
	}
	
	#endregion

	#region 装备合成过程中，武将从屏幕右侧外飞向装备格的动画（包含队列式的动画演出）

	public enum WorkerMoveState
	{
		None,
		Drop,
		Run,
	}
	
	private WorkerMoveState workerMoveState;
	
	//产生武将在装备合成时的动画
	public void InitWorkerAnim()
	{
		// Start x range is plus or minus 30% of BattleUI.ARMY_INIT_POS_X, truncated to int.
		appearRangeMin = - (int)(BattleUI.ARMY_INIT_POS_X * 0.3f); //起始X坐标范围
		appearRangeMax = (int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
		//产生一个虚拟士兵
		if(equipmentAnimPrefab == null)
		{
			equipmentAnimPrefab = Resources.Load("Prefab/EquipmentAnim") as GameObject;
		}
		
		for(int i = 0; i < WORKER_COUNT_MAX; i++)
		{
			// Pooled sprites are created under topScene at x 400 and a height of WORKER_OFFSET
			// plus RandomTool.IntRange(25, 55).
			GameObject newObject = NGUITools.AddChild(topScene, equipmentAnimPrefab);
			workerAnims.Add(newObject);
			
			workerPosY.Add(WORKER_OFFSET + RandomTool.IntRange(25, 55));
			
			workerPos = workerAnims[i].transform.localPosition;
			workerPos.x = 400f;
			workerPos.y = workerPosY[i];
			workerAnims[i].transform.localPosition = workerPos;
		}

		// Sorting happens after the positions are assigned, so drops take heights from highest to
		// lowest by slot rather than each sprite's initial height.
		workerPosY.Sort(SortFunc);

		ResetWorkerAnim();
	}

	public int SortFunc(int a, int b)
	{
		return b-a;
	}

	public void ResetWorkerAnim()
	{
		workerPosYIndex = 0;
	}
	
	/// <summary>
	/// Sends all 20 sprites up by WORKER_OFFSET over 0.2 s, delays growing by 0.02 s (the last
	/// starts at 0.40 s); the index resets first so the next drop reuses slot 0.
	/// </summary>
	public void AllEquipAnimBack()
	{
		ResetWorkerAnim();
		float delta = 0f;
		foreach (var e in workerAnims) {
			// 回到原位的动画
			workerPos = e.transform.localPosition;
			TweenPosition tp = TweenPosition.Begin(e, 0.2f, workerPos);
			workerPos.y += WORKER_OFFSET;
			tp.to = workerPos;
			delta += 0.02f;
			tp.delay = delta;
		}
	}

	/// <summary>
	/// Slides all 20 sprites left by WORKER_OFFSET over 0.4 s, delays growing by 0.03 s (the last
	/// starts at 0.60 s).
	/// </summary>
	public void AllEquipAnimCollect()
	{
		ResetWorkerAnim();
		float delta = 0f;
		foreach (var e in workerAnims) {
			// 飘到左侧的收集动画
			workerPos = e.transform.localPosition;
			TweenPosition tp = TweenPosition.Begin(e, 0.4f, workerPos);
			workerPos.x -= WORKER_OFFSET;
			tp.to = workerPos;
			delta += 0.03f;
			tp.delay = delta;
		}
	}

	// 添加新的动画武将
	public void AddNewEquipAnim(ResourceId resId)
	{
		if(workerPosYIndex >= WORKER_COUNT_MAX)
			return;
		
		workerAnims[workerPosYIndex].GetComponent<UISprite>().spriteName = GameSystem.Resources[resId].SpriteNameText;

		workerPos = workerAnims[workerPosYIndex].transform.localPosition;
		workerPos.x = RandomTool.IntRange(appearRangeMin, appearRangeMax);
		workerPos.y = workerPosY[workerPosYIndex];
		workerAnims[workerPosYIndex].transform.localPosition = workerPos;
		//开始飞的动画
		TweenPosition tp = TweenPosition.Begin(workerAnims[workerPosYIndex], 0.3f, workerPos);
		workerPos.y -= WORKER_OFFSET;
		tp.to = workerPos;
		tp.delay = 0f;
		workerPosYIndex++;
		workerMoveState = WorkerMoveState.Drop;
	}
	
	public void WorkerFlyFinish()
	{
		
	}
	
	public void WorkerStartRun()
	{
		workerMoveState = WorkerMoveState.Run;
	}
		
	/// <summary>
	/// Runs only in the Run state while the shared workerPos.x is above -720. Once every pooled
	/// sprite's x is below -450, it returns to None and resets the pool index.
	/// </summary>
	public void UpdateArmyPos()
	{
		if(workerMoveState == WorkerMoveState.Run && workerPos.x > -720f)
		{
			bool isAllFinished = true;
			foreach(var e in workerAnims) {
				if(e.transform.localPosition.x >= -450f) {
					isAllFinished = false;
					break;
				}
			}
			if(isAllFinished)
			{
				workerMoveState = WorkerMoveState.None;
				ResetWorkerAnim();
			}
		}
	}
	#endregion	//end 装备合成过程中，武将从屏幕右侧外飞向装备格的动画（包含队列式的动画演出）
}
