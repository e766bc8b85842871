/*
 * Drives an NGUI leaderboard page with six categories, single or family crossed with building,
 * heros and fighting, numbered as rank types 1 to 6. A category button calls CheckUpdate, which
 * may mark the cached single lists stale. The button then either asks NetworkManager for data or
 * redisplays its cached list. GetRankingDataCallback parses the reply into one cached list plus
 * the player's own entry and marks that list as cached. RefreshForRankingData sizes a pool of at
 * most ten item objects, and the wrap content fills them through InitializeItem. In attack-city
 * mode a separate list, grid and pool are used; that list is filled through the AcRankingList
 * property and shown by RefreshForACRankingData. Init must run before the page is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class RankingUI : BaseUI
{
    /// <summary>
    /// Update_Minute is a minute of the server day (300 is 05:00), and CheckUpdate treats it as a
    /// window of plus or minus Minute_Interval minutes. Max_Item_Count caps the pooled item
    /// objects; the wrap content reuses them for longer lists.
    /// </summary>
    public const int Update_Minute = 300;
    public const int Minute_Interval = 2;
    public const int Max_Item_Count = 10;

    /// <summary>
    /// Invoked whenever SetPageVisible hides the page.
    /// </summary>
    public Action Event_RankPageClose;

    public UIButtonStateEx singleButtonState;
    public UIButtonStateEx familyButtonState;
	public UILabel titleLabel;
	public UIWrapContent wrapContent;
    public UIWrapContent acWrapContent;
    public UIGrid grid;
    public UIGrid acGrid;
    public RankingItem myRankingItem;
    public RankingItemForAC koRankingItem;
    public GameObject acBG;
    public GameObject acPrompt;

	/// <summary>
	/// Index 0 is building, 1 is heros and 2 is fighting, matching the index % 3 that ToggleButton
	/// uses.
	/// </summary>
	public UISprite[] pressSprites= new UISprite[3];
	public UISprite[] unpressSprites= new UISprite[3];
	public UILabel[] pressLabels = new UILabel[3];
	public UILabel[] unpressLabels = new UILabel[3];

    [HideInInspector]
	public List<RankingItem> rankingItemList = new List<RankingItem>();
    public List<RankingItemForAC> acRankingItemList = new List<RankingItemForAC>();

	[HideInInspector]
	public List<RankingItem> recycledRankingItemList = new List<RankingItem>();
    public List<RankingItemForAC> recycledACRankingItemList = new List<RankingItemForAC>();
	public Transform recycle;

    public GameObject attackCityTitle;
    public GameObject contentContainer;
    public GameObject buttonArea;
    
	private GameObject rankingItemPrefab;

    private GameObject acRankingItemPrefab;

    /// <summary>
    /// CheckUpdate recomputes currentDay and currentMinute from server seconds. lastUpdateDay is
    /// the server day number of the last successful fetch.
    /// </summary>
    private int currentDay;
    private int currentMinute;
    private int lastUpdateDay;
    /// <summary>
    /// A false flag makes the next press of that category request fresh data instead of
    /// redisplaying the cached list.
    /// </summary>
    private bool isSingleRankingBuildingListUpdated;
	private bool isSingleRankingHerosListUpdated;
	private bool isSingleRankingFightingListUpdated;
	
    private bool isFamilyRankingBuildingListUpdated;
	private bool isFamilyRankingHerosListUpdated;
	private bool isFamilyRankingFightingListUpdated;
	
	public List<RankingData> rankingSingleBuildingList = new List<RankingData>();
	public List<RankingData> rankingSingleHerosList = new List<RankingData>();
	public List<RankingData> rankingSingleFightingList = new List<RankingData>();
	
	public List<RankingData> rankingFamilyBuildingList = new List<RankingData>();
	public List<RankingData> rankingFamilyHerosList = new List<RankingData>();
	public List<RankingData> rankingFamilyFightingList = new List<RankingData>();
	
	/// <summary>
	/// Each category keeps the player's own row here. The callback also clones this object to
	/// create the list rows.
	/// </summary>
	public RankingData mySingleRankingBuilding = new RankingSingleBuilding();
	public RankingData mySingleRankingHeros = new RankingSingleHeros();
	public RankingData mySingleRankingFighting = new RankingSingleFighting();
	public RankingData myFamilyRankingBuilding = new RankingFamilyBuilding();
	public RankingData myFamilyRankingHeros = new RankingFamilyHeros();
	public RankingData myFamilyRankingFighting = new RankingFamilyFighting();
	
	/// <summary>
	/// Holds the list that InitializeItem reads. Only RefreshForRankingData assigns it after Init.
	/// </summary>
	private List<RankingData> currentRankingList = new List<RankingData>();
    private List<ACRankingData> acRankingList = new List<ACRankingData>();
    private ACRankingData koRankingData = new ACRankingData();
    private ACRankingData myRankingData = new ACRankingData();
	
	/// <summary>
	/// buttonState 1 is the single tab and 2 is the family tab. currentRankType is the category
	/// last requested; the callback compares the reply's rtype against it, so a late reply for
	/// another category is cached but not shown.
	/// </summary>
	private int buttonState = 1;
	private int currentRankType;
	
	void Start()
	{
		UISystem.Instance.rankingUI = this;
		pageGameObject.SetActive(false);
	}

    void Update()
    {
    }

    /// <summary>
    /// Attack-city mode only rearranges the layout and swaps widgets, and fetches nothing here.
    /// Normal mode clears all six cached flags so that opening the page always refetches, then
    /// opens the building category on whichever tab buttonState still holds.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            if (GameSystem.AttackCityMode)
            {
                Vector3 pos = pageGameObject.transform.localPosition;
                pos.y = -17;
                pageGameObject.transform.localPosition = pos;

                pos = contentContainer.transform.localPosition;
                pos.y = 40;
                contentContainer.transform.localPosition = pos;

                buttonArea.SetActive(false);
                attackCityTitle.SetActive(true);
                grid.gameObject.SetActive(false);
                acGrid.gameObject.SetActive(true);
                myRankingItem.gameObject.SetActive(false);
                koRankingItem.gameObject.SetActive(true);
                acBG.SetActive(true);
                acPrompt.SetActive(true);

                titleLabel.text = LocalizationTool.GetText("ac_rank_desc");
            }
            else
            {
                Vector3 pos = pageGameObject.transform.localPosition;
                pos.y = -53;
                pageGameObject.transform.localPosition = pos;

                pos = contentContainer.transform.localPosition;
                pos.y = 0;
                contentContainer.transform.localPosition = pos;

                acBG.SetActive(false);
                acPrompt.SetActive(false);
                buttonArea.SetActive(true);
                attackCityTitle.SetActive(false);
                grid.gameObject.SetActive(true);
                acGrid.gameObject.SetActive(false);
                myRankingItem.gameObject.SetActive(true);
                koRankingItem.gameObject.SetActive(false);

                isSingleRankingBuildingListUpdated = false;
                isSingleRankingFightingListUpdated = false;
                isSingleRankingHerosListUpdated = false;

                isFamilyRankingBuildingListUpdated = false;
                isFamilyRankingFightingListUpdated = false;
                isFamilyRankingHerosListUpdated = false;

                ButtonRankingBuildingOnClick();
            }
        }
        else
        {
            if (Event_RankPageClose != null)
            {
                Event_RankPageClose();
            }
        }
    }
    
	/// <summary>
	/// Loads the prefabs that AddNewItem and AddNewACItem instantiate and hooks the wrap callbacks.
	/// Both wrap ranges stay at 0..0 until a refresh sets minIndex.
	/// </summary>
	public void Init()
	{
        rankingItemPrefab = Resources.Load("Prefab/RankingItem") as GameObject;
        acRankingItemPrefab = Resources.Load("Prefab/RankingItemForAC") as GameObject;
        
		wrapContent.minIndex = 0;
		wrapContent.maxIndex = 0;
		wrapContent.onInitializeItem += InitializeItem;

        acWrapContent.minIndex = 0;
        acWrapContent.maxIndex = 0;
        acWrapContent.onInitializeItem += ACInitializeItem;

        currentRankingList = rankingSingleBuildingList;
		RankingSingleBuilding.labelName = LocalizationTool.GetText("rank_content_1");
		RankingSingleHeros.labelName = LocalizationTool.GetText("rank_content_2");
		RankingSingleFighting.labelName = LocalizationTool.GetText("rank_content_3");
		
		myRankingItem.RankingData = null;
        koRankingItem.ACRankingData = null;
	}
	
	/// <summary>
	/// Reuses the first recycled item when one exists; otherwise it instantiates a new item under
	/// the grid. A new item is named after the active count, so the fourth item is named "3".
	/// </summary>
	public RankingItem AddNewItem()
	{
		if(recycledRankingItemList.Count <= 0)
		{
			GameObject newItem = NGUITools.AddChild(grid.gameObject, rankingItemPrefab);
			newItem.name = rankingItemList.Count.ToString();
			
			RankingItem rankingItem = newItem.GetComponent<RankingItem>();
			
			rankingItemList.Add(rankingItem);
			return rankingItem;
		}
		else
		{
			RankingItem rankingItem = recycledRankingItemList[0];
			rankingItem.transform.parent = grid.transform;
			recycledRankingItemList.Remove(rankingItem);
			
			rankingItemList.Add(rankingItem);
			return rankingItem;
		}
	}
	
	/// <summary>
	/// Does nothing when no items are active. The removed item is kept for reuse rather than
	/// destroyed.
	/// </summary>
	public void RemoveLastItem()
	{
		if(rankingItemList.Count <= 0)
			return;
		
		RankingItem rankingItem = rankingItemList[rankingItemList.Count - 1];
		rankingItemList.Remove(rankingItem);
		
		recycledRankingItemList.Add(rankingItem);
		rankingItem.transform.parent = this.recycle;
	}
	
	/// <summary>
	/// Grows or shrinks the active pool to min(list count, 10). For example, 25 entries with 4
	/// active items adds 6 items, and minIndex becomes -24. An empty list removes every active
	/// item. The wrap content is disabled while items are added or removed and re-enabled before
	/// sorting.
	/// </summary>
	public void RefreshForRankingData(List<RankingData> whichList)
	{
		currentRankingList = whichList;
		wrapContent.enabled = false;
		
		int currentItemCount = rankingItemList.Count;
		
		int totalItemCount;
		if(currentRankingList.Count > Max_Item_Count)
		{
			totalItemCount = Max_Item_Count;
		}
		else
		{
			totalItemCount = currentRankingList.Count;
		}
		
		int deltaItemCount = totalItemCount - currentItemCount;
		if(deltaItemCount > 0)
		{
			for(int i = 0; i < deltaItemCount; ++i)
			{
				AddNewItem();
			}
		}
		else
		{
			for(int i = 0; i < -deltaItemCount; ++i)
			{
				RemoveLastItem();
			}
		}
		
		// Wrap indices run from 0 down to negative values, so minIndex is the negated last list
		// index and maxIndex stays 0.
		wrapContent.minIndex = -(currentRankingList.Count - 1);
		wrapContent.enabled = true;
		wrapContent.SortBasedOnScrollMovement();
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
	}
	
	private void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
	{
		// Negates realIndex to get the list index; an index outside the list leaves the item's
		// data unchanged.
		if(-realIndex >= 0 && -realIndex < currentRankingList.Count)
		{
			RankingItem curRankingItem = itemObj.GetComponent<RankingItem>();
			curRankingItem.RankingData = currentRankingList[-realIndex];
		}
	}

    /// <summary>
    /// Same index negation as InitializeItem, but it reads acRankingList.
    /// </summary>
    private void ACInitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
	{
        if (-realIndex >= 0 && -realIndex < acRankingList.Count)
		{
            RankingItemForAC curRankingItem = itemObj.GetComponent<RankingItemForAC>();
            curRankingItem.ACRankingData = acRankingList[-realIndex];
		}
	}
	
	/// <summary>
	/// Switching tabs always reopens the building category for that tab.
	/// </summary>
	public void ButtonSingleOnClick()
	{
		buttonState = 1;
		singleButtonState.Press = true;
		familyButtonState.Press = false;
		
		ButtonRankingBuildingOnClick();
	}
	
	public void ButtonFamilyOnClick()
	{
		buttonState = 2;
		singleButtonState.Press = false;
		familyButtonState.Press = true;
		
		ButtonRankingBuildingOnClick();
	}
	
	/// <summary>
	/// Building is type 2 for single and type 5 for family. CheckUpdate runs before the cached flag
	/// is read, so it can force a refetch. A cached list is shown at once; otherwise the callback
	/// displays the reply.
	/// </summary>
	public void ButtonRankingBuildingOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		if (buttonState == 1)
		{
			currentRankType = 2;
			ToggleButton(0);
			
			CheckUpdate();
			
			if (isSingleRankingBuildingListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingSingleBuildingList);
				myRankingItem.RankingData = mySingleRankingBuilding;
			}
		}
		else if (buttonState == 2)
		{
			currentRankType = 5;
			ToggleButton(3);
			
			CheckUpdate();
			
			if (isFamilyRankingBuildingListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingFamilyBuildingList);
				myRankingItem.RankingData = myFamilyRankingBuilding;
			}
		}
	}
	
	/// <summary>
	/// Heros is type 3 or 6. currentRankType is set after CheckUpdate, which does not read it, so
	/// this order has no effect.
	/// </summary>
	public void ButtonRankingHerosOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (buttonState == 1)
		{
			
			ToggleButton(1);
			
			CheckUpdate();
			
			currentRankType = 3;
			
			if (isSingleRankingHerosListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingSingleHerosList);
				myRankingItem.RankingData = mySingleRankingHeros;
			}
		}
		else if (buttonState == 2)
		{
			
			ToggleButton(4);
			
			CheckUpdate();
			
			currentRankType = 6;
			
			if (isFamilyRankingHerosListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingFamilyHerosList);
				myRankingItem.RankingData = myFamilyRankingHeros;
			}
		}
	}
	
	/// <summary>
	/// Fighting is type 1 for single and type 4 for family.
	/// </summary>
	public void ButtonRankingFightingOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (buttonState == 1)
		{
			ToggleButton(2);
			
			CheckUpdate();
			
			currentRankType = 1;
			
			if (isSingleRankingFightingListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingSingleFightingList);
				myRankingItem.RankingData = mySingleRankingFighting;
			}
		}
		else if (buttonState == 2)
		{
			
			ToggleButton(5);
			
			CheckUpdate();
			
			currentRankType = 4;
			
			if (isFamilyRankingFightingListUpdated == false)
			{
				NetworkManager.GetRankingData(currentRankType, GetRankingDataCallback);
			}
			else
			{
				RefreshForRankingData(rankingFamilyFightingList);
				myRankingItem.RankingData = myFamilyRankingFighting;
			}
		}
	}
	
	public void BlackOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetPageVisible(false);
	}
	
	/// <summary>
	/// On CODE_OK, the rtype in the "self" object chooses the list and own entry and marks that
	/// list cached. rankMaxCount defaults to 200 for single and 100 for family, and a
	/// "rankMaxCount" key in the reply overrides it. A top row whose previous rank falls outside
	/// this range is marked new.
	/// </summary>
	public void GetRankingDataCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetRankingDataCallback --------------- with code:{0} data:{1}", code, data));
        
		if(code == NetworkManager.CODE_OK)
		{
            int rankMaxCount = 100;

			JsonObject selfJsonObject = data["self"] as JsonObject;
			RankingData selfData;
			List<RankingData> rankingDataList;

			switch(Convert.ToInt32(selfJsonObject["rtype"]))
			{
			case 1:
				selfData = mySingleRankingFighting;
				rankingDataList = rankingSingleFightingList;
					
				isSingleRankingFightingListUpdated = true;
                rankMaxCount = 200;
				break;
				
			case 2:
				selfData = mySingleRankingBuilding;
				rankingDataList = rankingSingleBuildingList;
					
				isSingleRankingBuildingListUpdated = true;
                rankMaxCount = 200;
				break;
				
			case 3:
				selfData = mySingleRankingHeros;
				rankingDataList = rankingSingleHerosList;
					
				isSingleRankingHerosListUpdated = true;
                rankMaxCount = 200;
				break;
				
			case 4:
				selfData = myFamilyRankingFighting;
				rankingDataList = rankingFamilyFightingList;
					
				isFamilyRankingFightingListUpdated = true;
                rankMaxCount = 100;
				break;
				
			case 5:
				selfData = myFamilyRankingBuilding;
				rankingDataList = rankingFamilyBuildingList;
					
				isFamilyRankingBuildingListUpdated = true;
                rankMaxCount = 100;
				break;
				
			case 6:
				selfData = myFamilyRankingHeros;
				rankingDataList = rankingFamilyHerosList;
					
				isFamilyRankingHerosListUpdated = true;
                rankMaxCount = 100;
				break;
			default:
				Debug.Log("GetRankingDataCallback: error rtype");
				return;
			}
            
            if (data.ContainsKey("rankMaxCount"))
            {
                rankMaxCount = Convert.ToInt32(data["rankMaxCount"]);
            }
            
			// The own entry is first filled from local player data and the self object. It is
			// overwritten below if the player's id appears in the top list.
			selfData.cityLevel = City.CityLevel;
			
			if (Convert.ToInt32(selfJsonObject["rtype"]) >= 4)
			{
				selfData.playerId = Player.FamilyId;
			}
			else
			{
				selfData.playerId = Player.UID;
			}

			selfData.ranking = Convert.ToInt32(selfJsonObject["rnow"]);
            selfData.playerIcon = Player.HeadIconId;
          
			int rankLast = Convert.ToInt32(selfJsonObject["rlast"]);
			int rankNow = Convert.ToInt32(selfJsonObject["rnow"]);
			
			// An rlast of 0 or less means there was no previous rank. rankingChange is positive
			// when the rank moved up: rlast 8 and rnow 5 gives +3.
			if(rankLast <= 0)
				selfData.isNew = true;
			else
				selfData.isNew = false;
			
			selfData.rankingChange = rankLast - rankNow;
			
			if (Convert.ToInt32(selfJsonObject["rtype"]) < 4)
			{
	            selfData.playerName = Player.PlayerName;
			}
			else
			{
				if (Player.Family == null||string.IsNullOrEmpty(Player.Family.Name))
				{
					selfData.playerName = string.Empty;
				}
				else
				{
					selfData.playerName = Player.Family.Name;
				}
			}
			
			selfData.contentValue = Convert.ToInt32(selfJsonObject["rval"]);
			if(selfJsonObject.ContainsKey("iconStr"))
			{
				selfData.iconString = Convert.ToString(selfJsonObject["iconStr"]);
			}
			if(selfJsonObject.ContainsKey("outline"))
			{
				selfData.outlineId = Convert.ToInt32(selfJsonObject["outline"]);
			}

			rankingDataList.Clear();
			// Entries are separated by '|' and fields by ','. The fields are id, icon, previous
			// rank, current rank, value, name, city level, then an optional outline and an
			// optional icon string. An empty entry, such as after a trailing '|', stops parsing.
			// For example "12,3,7,4,900,abc,5" gives ranking 4, change +3, and isNew false when 7
			// ≤ rankMaxCount.
			string topData = data["top"] as string;
			string[] temp0 = topData.Split('|');
			for(int i=0; i<temp0.Length; i++)
			{
				if (temp0[i].Length<1)
				{
					break;
				}
				
				string[] temp1 = temp0[i].Split(',');
				RankingData rankingData;
				// The clone is a blank object of the own entry's concrete type, so each row shares
				// its ContentName and ReankingType. Fields missing from the entry keep their
				// defaults.
				rankingData = selfData.Clone();
				rankingData.playerId = Convert.ToInt32(temp1[0]);
                rankingData.playerIcon = Convert.ToInt32(temp1[1]);
				
				int rankInt0 = Convert.ToInt32(temp1[2]);
				int rankInt1 = Convert.ToInt32(temp1[3]);
				rankingData.ranking = rankInt1;
				
				if(rankInt0 <= 0 || rankInt0 > rankMaxCount)
					rankingData.isNew = true;
				else
					rankingData.isNew = false;
				
				rankingData.rankingChange = rankInt0 - rankInt1;
				
				rankingData.contentValue = Convert.ToInt32(temp1[4]);
				rankingData.playerName = Convert.ToString(temp1[5]);
				rankingData.cityLevel = Convert.ToInt32(temp1[6]);

                if(temp1.Length > 7)
                {
                    rankingData.outlineId = Convert.ToInt32(temp1[7]);
                }
				
				if(temp1.Length > 8)
				{
					rankingData.iconString = Convert.ToString(temp1[8]);
				}
				
				rankingDataList.Add(rankingData);
				// For family types, playerId holds the family id here. On a match, the top-list
				// values replace what was taken from the self object.
				if(rankingData.playerId == selfData.playerId)
				{
                    selfData.cityLevel = rankingData.cityLevel;
                    selfData.playerId = rankingData.playerId;
                    selfData.ranking = rankingData.ranking;
					selfData.isNew = rankingData.isNew;
					selfData.rankingChange = rankingData.rankingChange;
					selfData.playerName = rankingData.playerName;
					selfData.contentValue = rankingData.contentValue;
					selfData.playerIcon = rankingData.playerIcon;
                    selfData.outlineId = rankingData.outlineId;
                    selfData.iconString = rankingData.iconString;
				}
			}
			
			// Only the category the user is still viewing is redrawn; a reply for another category
			// stays cached.
			if(currentRankType == Convert.ToInt32(selfJsonObject["rtype"]))
			{
				RefreshForRankingData(rankingDataList);
				myRankingItem.RankingData = selfData;
			}
			// Integer division gives the server day number; for example 172800 seconds is day 2.
			int serverTime = Convert.ToInt32(GameSystem.GetCurrentServerTime());
			lastUpdateDay = serverTime / 86400;
		}
		else if(code == 500)
		{
			RankingData selfData;
			List<RankingData> rankingDataList;
			switch(currentRankType)
			{
			case 1:
				selfData = mySingleRankingFighting;
				rankingDataList = rankingSingleFightingList;
				
				break;
				
			case 2:
				selfData = mySingleRankingBuilding;
				rankingDataList = rankingSingleBuildingList;
				
				break;
				
			case 3:
				selfData = mySingleRankingHeros;
				rankingDataList = rankingSingleHerosList;
				
				break;
				
			case 4:
				selfData = myFamilyRankingFighting;
				rankingDataList = rankingFamilyFightingList;
				
				break;
				
			case 5:
				selfData = myFamilyRankingBuilding;
				rankingDataList = rankingFamilyBuildingList;
				
				break;
				
			case 6:
				selfData = myFamilyRankingHeros;
				rankingDataList = rankingFamilyHerosList;
				
				break;
			default:
				Debug.Log("GetRankingDataCallback: error rtype");
				return;
			}
			
			selfData.ranking = 0;
			rankingDataList.Clear();
			if(buttonState == 1)
			{
				selfData.playerName = Player.PlayerName;
                selfData.playerIcon = Player.HeadIconId;
				selfData.playerId = Player.UID;
			}
			else if(buttonState == 2)
			{
				if(Player.Family != null)
				{
					selfData.playerName = Player.Family.Name;
                    selfData.playerIcon = Player.Family.Flag;
					selfData.playerId = Player.FamilyId;
				}
				else
				{
					selfData.playerName = string.Empty;
                    selfData.playerIcon = 0;
					selfData.playerId = 0;
				}
			}
			selfData.contentValue = -1;
			selfData.isNew = true;
			myRankingItem.RankingData = selfData;
			RefreshForRankingData(rankingDataList);
		}
	}

	/// <summary>
	/// Touches only the three single flags; the family flags are cleared only by SetPageVisible.
	/// For example, serverTime 90000 gives day 1 and minute 60. A minute from 298 to 302 clears the
	/// flags. Otherwise both values shift by 60, which leaves the comparisons below unchanged. A
	/// fetch more than one day old always clears the flags. For a fetch on the previous day, day 11
	/// minute 400 clears and minute 100 keeps.
	/// </summary>
	private void CheckUpdate()
	{
		int serverTime = Convert.ToInt32(GameSystem.GetCurrentServerTime());
		int need = Update_Minute;

		currentDay = serverTime / 86400;
		currentMinute = (serverTime % 86400) / 60;

		if((need - Minute_Interval) < 0)
		{
			currentMinute += 60;
			need += 60;
		}

		if(currentMinute >= (need - Minute_Interval) && currentMinute <= (need + Minute_Interval))
		{
			isSingleRankingHerosListUpdated = false;
			isSingleRankingBuildingListUpdated = false;
			isSingleRankingFightingListUpdated = false;
		}
		else
		{
			currentMinute -= 60;
			need -= 60;
			
			if(currentDay == lastUpdateDay)
			{
				if(currentMinute > need && lastUpdateDay < need)
				{
					isSingleRankingHerosListUpdated = false;
					isSingleRankingBuildingListUpdated = false;
					isSingleRankingFightingListUpdated = false;
				}
			}
			else if(currentDay > lastUpdateDay)
			{
				if((currentDay - lastUpdateDay) > 1)
				{
					isSingleRankingHerosListUpdated = false;
					isSingleRankingBuildingListUpdated = false;
					isSingleRankingFightingListUpdated = false;
				}
				else
				{
					if(currentMinute > need)
					{
						isSingleRankingHerosListUpdated = false;
						isSingleRankingBuildingListUpdated = false;
						isSingleRankingFightingListUpdated = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Indexes 0–2 belong to the single tab and 3–5 to the family tab. index % 3 picks the
	/// highlighted button, and the title key uses index + 1, so index 4 reads "rank_title_5".
	/// </summary>
	private void ToggleButton(int index)
	{
		if(index < 0 || index > 6) return;

		int middleIndex = index % 3;

		for(int i = 0; i < 3; i++)
		{
			pressSprites[i].gameObject.SetActive(false);
			unpressSprites[i].gameObject.SetActive(true);
			pressLabels[i].gameObject.SetActive(false);
			unpressLabels[i].gameObject.SetActive(true);
		}

		pressSprites[middleIndex].gameObject.SetActive(true);
		unpressSprites[middleIndex].gameObject.SetActive(false);
		pressLabels[middleIndex].gameObject.SetActive(true);
		unpressLabels[middleIndex].gameObject.SetActive(false);

		titleLabel.text = LocalizationTool.GetText("rank_title_" + (index + 1));
	}

    /// <summary>
    /// The attack-city data is filled from outside through these properties, then shown by
    /// RefreshForACRankingData.
    /// </summary>
    public List<ACRankingData> AcRankingList
    {
        get { return acRankingList; }
    }

    public ACRankingData KoRankingData
    {
        get { return koRankingData; }
    }
    
    public ACRankingData MyRankingData
    {
        get { return myRankingData; }
    }

    /// <summary>
    /// Works like AddNewItem, but for the attack-city pool under acGrid.
    /// </summary>
    public RankingItemForAC AddNewACItem()
	{
		if (recycledACRankingItemList.Count <= 0)
		{
            GameObject newItem = NGUITools.AddChild(acGrid.gameObject, acRankingItemPrefab);
			newItem.name = rankingItemList.Count.ToString();
			
			RankingItemForAC rankingItem = newItem.GetComponent<RankingItemForAC>();
			
            acRankingItemList.Add(rankingItem);
			return rankingItem;
		}
		else
		{
			RankingItemForAC rankingItem = recycledACRankingItemList[0];
			rankingItem.transform.parent = acGrid.transform;
			recycledACRankingItemList.Remove(rankingItem);
			
            acRankingItemList.Add(rankingItem);
			return rankingItem;
		}
	}
	
	public void RemoveLastACItem()
	{
        if (acRankingItemList.Count <= 0)
			return;
		
		RankingItemForAC rankingItem = acRankingItemList[acRankingItemList.Count - 1];
        acRankingItemList.Remove(rankingItem);
		
		recycledACRankingItemList.Add(rankingItem);
		rankingItem.transform.parent = this.recycle;
	}
	
    /// <summary>
    /// Sizes the attack-city pool the same way RefreshForRankingData does, against acRankingList.
    /// It then shows the KO row only when KoRankingData has a nonzero koUid.
    /// </summary>
    public void RefreshForACRankingData()
	{
        acWrapContent.enabled = false;
		
        int currentItemCount = acRankingItemList.Count;
		
		int totalItemCount;
        if(acRankingList.Count > Max_Item_Count)
		{
			totalItemCount = Max_Item_Count;
		}
		else
		{
            totalItemCount = acRankingList.Count;
		}
		
		int deltaItemCount = totalItemCount - currentItemCount;
		if(deltaItemCount > 0)
		{
			for(int i = 0; i < deltaItemCount; ++i)
			{
                AddNewACItem();
			}
		}
		else
		{
			for(int i = 0; i < -deltaItemCount; ++i)
			{
                RemoveLastACItem();
			}
		}

        acWrapContent.minIndex = -(acRankingList.Count - 1);
        acWrapContent.enabled = true;
        acWrapContent.SortBasedOnScrollMovement();
        acGrid.GetComponentInParent<UIScrollView>().ResetPosition();

        if (KoRankingData.koUid != 0)
        {
            koRankingItem.gameObject.SetActive(true);
            koRankingItem.ACRankingData = KoRankingData;
        }
        else
        {
            koRankingItem.gameObject.SetActive(false);
        }
	}
}
