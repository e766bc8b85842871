/*
 * Shows a city detail page: counts of buildings, population, civilians, workers, soldiers, heroes
 * by quality and sub-cities, plus the city level, upgrade requirements and who the city belongs
 * to. Init must run once game data exists; it subscribes to city, player and game-system events
 * and builds one child row per existing building, worker, soldier and hero. Event handlers then
 * add or remove rows through a single recycle queue shared by every category, and queue the parent
 * rows that need re-layout. Each time the page is shown, totals are reloaded and three chained
 * coroutines lay out the queued rows over successive frames, then the whole table. Sub-city info
 * is fetched from the network when the sub-city row is expanded, throttled by a countdown timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.ExtendType;
using SimpleJson;
using SLGSanGuo.DataClass;

public class CityDetailUI : BaseUI {

	/// <summary>
	/// Set in Start; the same object is also registered on UISystem.
	/// </summary>
	public static CityDetailUI instance;
	public UILabel cityNameLabel;
	public UILabel cityLevelLabel;
	public UILabel cityBelongInfoLabel;
	public UILabel cityLevelUpInfoLabel;
	public UILabel subCityRequireInfoLabel;

	public UITable cityDetailItemTable;
	public UIScrollView cityDetailScrollView;
	public CityDetailItem buildingNumberItem;
	public CityDetailItem populationNumberItem;
	public CityDetailItem civilianNumberItem;
	public CityDetailItem workerNumberItem;
	public CityDetailItem soldierNumberItem;
	public CityDetailItem heroNumberItem;
	public CityDetailItem sHeroNumberItem;
	public CityDetailItem aHeroNumberItem;
	public CityDetailItem bHeroNumberItem;
	public CityDetailItem cHeroNumberItem;
	public CityDetailItem subCityNumberItem;
	/// <summary>
	/// Slots for the buildings the current level needs; CityLevelChanged fills them in order and
	/// hides any left over.
	/// </summary>
	public CityLevelUpBuildingItem[] cityLevelUpBuildingItems;

	public GameObject buttonPreviewUpgrade/*CityLevelUpContent only need to show on city levelup preview */;
	
	/// <summary>
	/// Parent for rows taken out of the visible tables while they wait in recycledItemQueue.
	/// </summary>
	public Transform recycle;
	
	/// <summary>
	/// Pool of detached rows reused by every Add method before new ones are instantiated, so a row
	/// may come back under a different category than it left.
	/// </summary>
	private Queue<CityDetailItem> recycledItemQueue;
	private List<CityDetailItem> buildingDetailItemList;
	
	private List<CityDetailItem> workerDetailItemList;
	private List<CityDetailItem> soldierDetailItemList;
	
	/// <summary>
	/// Hero rows grouped by hero quality; each key also has a header row in heroQualityItemDict and
	/// a count in heroQualityCountDict.
	/// </summary>
	private Dictionary<int, List<CityDetailItem>> heroDetailItemListDict;
	private Dictionary<int, CityDetailItem> heroQualityItemDict;
	private Dictionary<int, int> heroQualityCountDict;
	private List<CityDetailItem> subCityDetailItemList;
	
	private GameObject cityDetailSubItemPrefab;
	private GameObject cityDetailSubSubItemPrefab;
	
	private bool subCityExpand = false;
	
	private bool visible = false;
	
	/// <summary>
	/// Counts down only while visible; a value of -1 means no throttle is active and SubCityOnClick
	/// may request sub-city info.
	/// </summary>
	private float getSubCityTimer = -1;
	private const float GET_SUBCITY_INTERVAL = 30f; //强制获取子城信息的间隔
	
	/// <summary>
	/// Parent rows whose children changed, re-laid out one frame after the page is shown; the
	/// second list is laid out a frame later, then the table itself.
	/// </summary>
	private List<CityDetailItem> needRepositionItemPrior1 = new List<CityDetailItem>(7);
	private List<CityDetailItem> needRepositionItemPrior2 = new List<CityDetailItem>(7);
	
	/// <summary>
	/// Registers the singleton and starts with the page hidden; data setup waits for Init.
	/// </summary>
	void Start() {
		instance = this;
		UISystem.Instance.cityDetailUI = this;
		
		
		this.pageGameObject.SetActive(false);
	}
	/// <summary>
	/// Call once after game data is loaded; each subscription here is never removed in the shown
	/// code.
	/// </summary>
	public void Init() {
		
		City.Instance.Event_LevelChanged += new System.Action(CityLevelChanged);
		City.Instance.Event_SubCityCountChanged += RefreshSubCityRequireInfo;
		
		Player.Instance.Event_UpperChanged += new System.Action(PlayerUpperChanged);
		Player.Instance.Event_CityNoChanged += new System.Action(PlayerUpperChanged);
		
		GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged += new System.Action<Population>(CivilianCountChanged);
		
		GameSystem.Instance.Event_TotalBuildingChanged += new System.Action(TotalBuildingChanged);
		GameSystem.Instance.Event_TotalPopulationChanged += new System.Action(TotalPopulationChanged);
		GameSystem.Instance.Event_TotalWorkerChanged += new System.Action(TotalWorkerChanged);
		GameSystem.Instance.Event_TotalSoldierChanged += new System.Action(TotalSoldierChanged);
		GameSystem.Instance.Event_OwnedHeroCountChanged += new System.Action(TotalHeroChanged);
		
		
		recycledItemQueue = new Queue<CityDetailItem>(32);
		
		cityDetailSubItemPrefab = Resources.Load("Prefab/CityDetailSubItem") as GameObject;
		cityDetailSubSubItemPrefab = Resources.Load("Prefab/CityDetailSubSubItem") as GameObject;
		
		
		//When Start, never taken account of creating detailitems when InitCityData has not been inited
		//Building
		buildingDetailItemList = new List<CityDetailItem>(GameSystem.Buildings.Count);
		foreach(Building building in GameSystem.Buildings.Values) {
			building.Event_NewBuilt += new System.Action<Building>(BuildingNewBuilt);
			building.Event_Destroy += new System.Action<Building> (BuildingDestory);
			
			if(building.Level > 0) {
				AddBuilding(building);
			}
		}
		buildingNumberItem.RepositionChild();
		
		//Worker
		workerDetailItemList = new List<CityDetailItem>(GameSystem.Workers.Count);
		// Civilians are skipped as rows because they have their own counter, civilianNumberItem,
		// updated by CivilianCountChanged.
		foreach(Worker worker in GameSystem.Workers.Values) {
			worker.Event_PopulationCountChanged += new System.Action<Population>(PopulationCountChanged);
			
			if(worker.PopulationCount > 0 && worker.Id != WorkerId.Civilian) {
				AddWorker(worker);
			}
		}
		workerNumberItem.RepositionChild();
		
		civilianNumberItem.NumberText = GameSystem.GetWorkerCount(WorkerId.Civilian).ToString();
		
		//Soldier
		soldierDetailItemList = new List<CityDetailItem>(GameSystem.Soldiers.Count);
		foreach(Soldier soldier in GameSystem.Soldiers.Values) {
			soldier.Event_PopulationCountChanged += new System.Action<Population>(PopulationCountChanged);
			
			if(soldier.PopulationCount > 0) {
				AddSoldier(soldier);
			}
		}
		soldierNumberItem.RepositionChild();
		
		//Hero
		heroDetailItemListDict = new Dictionary<int, List<CityDetailItem>>(5);
		heroQualityItemDict = new Dictionary<int, CityDetailItem>(5);
		heroQualityCountDict = new Dictionary<int, int>(5);
		
		// A quality header row is created the first time a quality is seen, even for heroes with
		// level 0, so AddHero and GainHero can always find heroQualityItemDict[quality]. For
		// example, three level-1 heroes and one level-0 hero of the same quality give one header
		// showing 3.
		foreach(Hero hero in GameSystem.Heros.Values) {
			if(!heroQualityItemDict.ContainsKey(hero.HeroData.Quality)) {
				heroQualityCountDict.Add(hero.HeroData.Quality, 0);
				heroDetailItemListDict.Add(hero.HeroData.Quality, new List<CityDetailItem>());
				heroQualityItemDict.Add(hero.HeroData.Quality, AddHeroQualityItem(hero.HeroData.Quality));
			}
			
			hero.Event_Gain += new System.Action<Hero>(GainHero);
			hero.Event_Lose += new System.Action<Hero>(LoseHero);
			
			if(hero.Level > 0) {
				AddHero(hero);
				AddHeroQualitCount(hero);
			}
			
		}
		// Counts are written only after the loop, once every hero has been tallied.
		foreach(KeyValuePair<int, int> pair in heroQualityCountDict) {
			heroQualityItemDict[pair.Key].NumberText = pair.Value.ToString();
			heroQualityItemDict[pair.Key].RepositionChild();
		}
		heroNumberItem.RepositionChild();
		
		//SubCity
		subCityDetailItemList = new List<CityDetailItem>(City.SubCityCount);
		// Hooked after the list is created so SubCityRefresh always has its label target ready.
		City.Instance.Event_SubCityCountChanged += SubCityRefresh;
		City.Instance.Event_LevelChanged += SubCityRefresh;
		SubCityRefresh();
		
		cityNameLabel.text = Player.PlayerName + City.CityClassText;
		//listen PlayTween
		UIPlayTween[] playTweens = cityDetailItemTable.GetComponentsInChildren<UIPlayTween>(true);
		foreach(UIPlayTween pt in playTweens) {
			EventDelegate.Add(pt.onFinished, PlayTweenOnFinished);
		}
		
		//Init Label
		CityLevelChanged();
		PlayerUpperChanged();

	}

	/// <summary>
	/// Marks every panel under the table dirty so clipped panels redraw after a row finishes
	/// expanding or collapsing.
	/// </summary>
	void PlayTweenOnFinished() {
		UIPanel[] panels = cityDetailItemTable.GetComponentsInChildren<UIPanel>(true);
		foreach(UIPanel panel in panels) {
			panel.SetDirty();
		}
	}
	
	/// <summary>
	/// Adds one to the hero count for the hero's quality, creating the entry at 1 if that quality
	/// is new.
	/// </summary>
	void AddHeroQualitCount(Hero hero) {
		if(heroQualityCountDict.ContainsKey(hero.HeroData.Quality)) {
			heroQualityCountDict[hero.HeroData.Quality] += 1;
		} 
		else {
			heroQualityCountDict.Add(hero.HeroData.Quality, 1);
		}
	}

	/// <summary>
	/// Ticks the sub-city throttle; once it drops below 0 it is pinned at -1 so SubCityOnClick
	/// treats it as expired.
	/// </summary>
	public void Update() {
		if(IsVisible) { //Only check GetSubCity when Visible
			if(getSubCityTimer >= 0) {
				getSubCityTimer -= RealTime.deltaTime;
				if(getSubCityTimer < 0) {
					getSubCityTimer = -1;
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the throttle so the next expand fetches again, and shows count over limit, e.g.
	/// "2/5".
	/// </summary>
	public void SubCityRefresh() {
		getSubCityTimer = -1;
		
		subCityNumberItem.NumberText = string.Format("{0}/{1}", City.SubCityCount, City.SubCityLimit);
	}
	
	public void ForceUpdateSubCity() {
		NetworkManager.GetSubCityInfo(GetSubCityInfoFinish);
	}

	/// <summary>
	/// Totals are re-read on every show because the events may have fired while the page was
	/// hidden.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		
		//Reload Data
		if(visible) {
			TotalBuildingChanged();
			populationNumberItem.NumberText = string.Format("{0}/{1}", GameSystem.TotalPopulation, GameSystem.TotalPopulationLimit);
			workerNumberItem.NumberText = GameSystem.TotalWorkerCount.ToString();
			soldierNumberItem.NumberText = GameSystem.TotalSoldierCount.ToString();
			heroNumberItem.NumberText = GameSystem.CurrentOwnedHeroCount.ToString();

			// If the sub-city row was left expanded, the flag is cleared and its tween is played
			// so the page opens from a known state.
			if(subCityExpand) {
				subCityExpand = !subCityExpand;
				subCityNumberItem.gameObject.GetComponent<UIPlayTween>().Play(true);
			}
			
			cityDetailScrollView.ResetPosition();
			
			
			// Layout runs in a coroutine because rows added while hidden only get correct sizes
			// after a frame.
			StartCoroutine(RepositionPrior1Item());
		}
	}
	
	/// <summary>
	/// WaitForSeconds(0) yields to at least the next frame before laying out the first-priority
	/// rows.
	/// </summary>
	IEnumerator RepositionPrior1Item() {
		yield return new WaitForSeconds(0);
		
		foreach(CityDetailItem item in needRepositionItemPrior1) {
			item.RepositionChild();
		}
		
		StartCoroutine(RepositionPrior2Item());
	}
	
	IEnumerator RepositionPrior2Item() {
		yield return new WaitForSeconds(0);
		// The first list is cleared only here, a frame after it was walked.
		needRepositionItemPrior1.Clear();
		
		foreach(CityDetailItem item in needRepositionItemPrior2) {
			item.RepositionChild();
		}
		
		StartCoroutine(RepositionPrior3Item());
	}
	
	IEnumerator RepositionPrior3Item() {
		yield return new WaitForSeconds(0);
		needRepositionItemPrior2.Clear();
		
		// The outer table is laid out last, after its child tables have their final sizes.
		cityDetailItemTable.Reposition();
		
	}
	
	public void CloseButtonOnClick() {
		//This one is called by TopUI which has been created in background when entering MainScene
		//The animation is not useful anymore as it was deleted from UIRoot
		//But as a compatibility, this method WILL NOT BE DELETED!!!
		SetPageVisible(false, changeVisibleCount: 1);
	}

	/// <summary>
	/// Reuses a pooled row when one exists, moving it under the building table; otherwise a new
	/// sub-sub row is created there. Setting DataObject last lets the row show the building.
	/// </summary>
	public void AddBuilding(Building building) {
		CityDetailItem item = null;
		if(recycledItemQueue.Count > 0) {
			item = recycledItemQueue.Dequeue();
			
			item.transform.parent = buildingNumberItem.subItemTable.transform;
			
		} else {
			GameObject obj = NGUITools.AddChild(buildingNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
			item = obj.GetComponent<CityDetailItem>();
		}
		
		// The numeric id leads the name, e.g. building id 7 gives "7.BuildingDetailItem".
		item.name = string.Format("{0}.BuildingDetailItem", (int)building.Id);
		
		buildingDetailItemList.Add(item);
		item.DataObject = building;
		
	}
	
	/// <summary>
	/// Finds the row bound to this building and returns it to the pool under recycle.
	/// </summary>
	public void RemoveBuilding(Building building) {
		foreach(CityDetailItem item in buildingDetailItemList) {
			if(item.DataObject == building) {
				recycledItemQueue.Enqueue(item);
				buildingDetailItemList.Remove(item);
				
				item.transform.parent = recycle;
				// The break is required: the list was just modified, so the foreach must not
				// continue.
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Same pooling as AddBuilding, placed under the worker table.
	/// </summary>
	public void AddWorker(Worker worker) {
		CityDetailItem item = null;
		if(recycledItemQueue.Count > 0) {
			item = recycledItemQueue.Dequeue();
			
			item.transform.parent = workerNumberItem.subItemTable.transform;
			
		} else {
			GameObject obj = NGUITools.AddChild(workerNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
			item = obj.GetComponent<CityDetailItem>();
		}
		
		item.name = string.Format("{0}.WorkerDetailItem", (int)worker.Id);
		
		workerDetailItemList.Add(item);
		
		item.DataObject = worker;
		
	}
	/// <summary>
	/// Only the first row bound to this worker is recycled; break stops the enumeration right after
	/// the list changes.
	/// </summary>
	public void RemoveWorker(Worker worker) {
		foreach(CityDetailItem item in workerDetailItemList) {
			if(item.DataObject == worker) {
				recycledItemQueue.Enqueue(item);
				workerDetailItemList.Remove(item);
				
				item.transform.parent = recycle;
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Same pooling as AddBuilding, placed under the soldier table.
	/// </summary>
	public void AddSoldier(Soldier soldier) {
		CityDetailItem item = null;
		if(recycledItemQueue.Count > 0) {
			item = recycledItemQueue.Dequeue();
			
			item.transform.parent = soldierNumberItem.subItemTable.transform;
			
		} else {
			GameObject obj = NGUITools.AddChild(soldierNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
			item = obj.GetComponent<CityDetailItem>();
		}
		
		item.name = string.Format("{0}.SoldierDetailItem", (int)soldier.Id);
		
		soldierDetailItemList.Add(item);
		item.DataObject = soldier;
		
	}
	/// <summary>
	/// Returns the soldier's row to the pool; break ends the loop once the list is modified.
	/// </summary>
	public void RemoveSoldier(Soldier soldier) {
		foreach(CityDetailItem item in soldierDetailItemList) {
			if(item.DataObject == soldier) {
				recycledItemQueue.Enqueue(item);
				soldierDetailItemList.Remove(item);

				item.transform.parent = recycle;
				break;
			}
		}
		
	}
	

	
	/// <summary>
	/// The quality header must already exist in heroQualityItemDict, or the lookup throws; Init
	/// creates one for every quality present in GameSystem.Heros.
	/// </summary>
	public void AddHero(Hero hero) {
		CityDetailItem item = null;
		if(recycledItemQueue.Count > 0) {
			item = recycledItemQueue.Dequeue();
			item.transform.parent = heroQualityItemDict[hero.HeroData.Quality].subItemTable.transform;
		} else {
			GameObject obj = NGUITools.AddChild(heroQualityItemDict[hero.HeroData.Quality].subItemTable.gameObject, cityDetailSubSubItemPrefab);
			item = obj.GetComponent<CityDetailItem>();
		}
		
		item.name = string.Format("{0}.HeroDetailItemList", (int)hero.Id);
		
		
		heroDetailItemListDict[hero.HeroData.Quality].Add(item);
		item.DataObject = hero;
		
	}
	/// <summary>
	/// Searches every quality list; break leaves only the inner list being changed, while the
	/// dictionary itself is unchanged, so the outer loop keeps going safely.
	/// </summary>
	public void RemoveHero(Hero hero) {
		foreach(List<CityDetailItem> itemList in heroDetailItemListDict.Values) {
			foreach(CityDetailItem item in itemList) {
				if(item.DataObject == hero) {
					recycledItemQueue.Enqueue(item);
					itemList.Remove(item);
					item.transform.parent = recycle;
					break;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Quality headers are always newly made from the sub-item prefab and are never pooled.
	/// </summary>
	public CityDetailItem AddHeroQualityItem(int quality) {
		//Special
		CityDetailItem item = null;
		
		GameObject obj = NGUITools.AddChild(heroNumberItem.subItemTable.gameObject, cityDetailSubItemPrefab);
		item = obj.GetComponent<CityDetailItem>();
		
		item.NameText = LocalizationTool.GetText(string.Format("hero_quality_{0}", quality));
		
		// The name is 100 minus quality, so quality 5 gives "95.CityDetailSubItem" and quality 1
		// gives "99.CityDetailSubItem", reversing the order of names.
		item.name = string.Format("{0}.CityDetailSubItem", 100 - quality);
		
		return item;
		
	}
	
	
	/// <summary>
	/// New rows made here get a click trigger; rows from the pool are reused as they are.
	/// </summary>
	public void AddSubCity(SubCity subCity) {
		CityDetailItem item = null;
		
		if(recycledItemQueue.Count > 0) {
			item = recycledItemQueue.Dequeue();
			item.transform.parent = subCityNumberItem.subItemTable.transform;
		} else {
			GameObject obj = NGUITools.AddChild(subCityNumberItem.subItemTable.gameObject, cityDetailSubItemPrefab);
			item = obj.GetComponent<CityDetailItem>();
			
			UIEventTrigger eventTrigger2 = item.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(eventTrigger2.onClick, SubCityDetailItemOnClick);
		}
		
		item.name = string.Format("{0}.SubCityDetailItemList", subCity.level);
		
		subCityDetailItemList.Add(item);
		item.DataObject = subCity;
		
		// The sub-city parent row is queued for layout on the next show.
		needRepositionItemPrior2.Add(subCityNumberItem);
	}
	
	void SubCityDetailItemOnClick() {
		
	}
	
	/// <summary>
	/// Only an upper id above 10000 opens the player info page; other ids do nothing beyond the
	/// sound.
	/// </summary>
	public void CityBelongInfoLabelOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if(Player.UpperId > 10000) {
			 UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.upperCity, Player.UpperId, PKType.FromRank, null);
		}
	}
	
	/// <summary>
	/// Sends every sub-city row back to the pool, then empties the list in one step after the loop,
	/// so the list is not changed while it is being walked.
	/// </summary>
	public void RemoveAllSubCity() {
		foreach(CityDetailItem item in subCityDetailItemList) {
			recycledItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		
		subCityDetailItemList.Clear();
		
		needRepositionItemPrior2.Add(subCityNumberItem);
		
	}
	
	/// <summary>
	/// Adds the row now; layout waits until the page is next shown.
	/// </summary>
	void BuildingNewBuilt(Building building) {
		this.AddBuilding(building);
		
		needRepositionItemPrior2.Add(buildingNumberItem);
	}
	
	void BuildingDestory(Building building) {
		this.RemoveBuilding(building);
		needRepositionItemPrior2.Add(buildingNumberItem);
		
	}
	
	/// <summary>
	/// A worker or soldier row exists only while its count is above 0; the Check calls stop repeat
	/// events from adding or removing twice.
	/// </summary>
	void PopulationCountChanged(Population population) {
		if(population is Worker) {
			Worker worker = population as Worker;
			if(worker.Id != WorkerId.Civilian) {
				if(worker.PopulationCount <= 0) {
					if(CheckWorkerExist(worker)) {
						RemoveWorker(worker);
						
						// Population is queued too because its row is laid out in the later pass.
						needRepositionItemPrior1.Add(workerNumberItem);
						needRepositionItemPrior2.Add(populationNumberItem);
					}
				} else {
					if(!CheckWorkerExist(worker)) {
						AddWorker(worker);
						
						needRepositionItemPrior1.Add(workerNumberItem);
						needRepositionItemPrior2.Add(populationNumberItem);
					}
				}
			}
		} else if(population is Soldier) {
			Soldier soldier = population as Soldier;
			
			if(soldier.PopulationCount <= 0) {
				if(CheckSoldierExist(soldier)) {
					
					RemoveSoldier(soldier);
					
					needRepositionItemPrior1.Add(soldierNumberItem);
					needRepositionItemPrior2.Add(populationNumberItem);
				}
			} else {
				if(!CheckSoldierExist(soldier)) {
					AddSoldier(soldier);
					
					needRepositionItemPrior1.Add(soldierNumberItem);
					needRepositionItemPrior2.Add(populationNumberItem);
				}
			}
		}
		
	}
	

	/// <summary>
	/// Duplicate gain events are ignored. The count is raised before the label is written so the
	/// label shows the new total.
	/// </summary>
	void GainHero(Hero hero) {
		if(!CheckHeroExist(hero)) {
			AddHeroQualitCount(hero);
			
			heroQualityItemDict[hero.HeroData.Quality].NumberText = heroQualityCountDict[hero.HeroData.Quality].ToString();
			
			AddHero(hero);
			
			needRepositionItemPrior1.Add(heroQualityItemDict[hero.HeroData.Quality]);
			
		}
	}

	/// <summary>
	/// Only a hero that has a row lowers the count, so the count stays equal to the number of rows
	/// in that quality.
	/// </summary>
	void LoseHero(Hero hero) {
		if(CheckHeroExist(hero)) {
			heroQualityCountDict[hero.HeroData.Quality] -= 1;
			
			heroQualityItemDict[hero.HeroData.Quality].NumberText = heroQualityCountDict[hero.HeroData.Quality].ToString();
			
			RemoveHero(hero);
			
			needRepositionItemPrior1.Add(heroQualityItemDict[hero.HeroData.Quality]);
			
		}
	}
	
	bool CheckWorkerExist(Worker worker) {
		foreach(CityDetailItem item in workerDetailItemList) {
			if(item.DataObject == worker) {
				return true;
			}
		}
		return false;
	}
	bool CheckSoldierExist(Soldier soldier) {
		foreach(CityDetailItem item in soldierDetailItemList) {
			if(item.DataObject == soldier) {
				return true;
			}
		}
		return false;
	}
	bool CheckHeroExist(Hero hero) {
		foreach(List<CityDetailItem> itemList in heroDetailItemListDict.Values) {
			foreach(CityDetailItem item in itemList) {
				if(item.DataObject == hero) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Compares against the level of the last entry in the level table; below it, the upgrade hint
	/// and sub-city requirement are shown; at or above it, a top-level message is shown.
	/// </summary>
	void CityLevelChanged() {
		List<CityLevelData> cityLevelDataList = DataManager.GetCityLevelDatas().list;
		if(City.CityLevel < cityLevelDataList[cityLevelDataList.Count - 1].Level) {
			cityLevelUpInfoLabel.gameObject.SetActive(true);
			subCityRequireInfoLabel.gameObject.SetActive(false);
			
			cityLevelLabel.text = City.CityNameText;
			cityLevelUpInfoLabel.text = "[ff0009]" + LocalizationTool.GetText("city_upgrade_need") + "[-]";
			
			RefreshSubCityRequireInfo();
			
		} else {
			cityLevelLabel.text = City.CityNameText;
			if(LocalizationTool.HasKey("no_higher_city_class")) {
				cityLevelUpInfoLabel.text = string.Format("[ff0009]{0}[-]", LocalizationTool.GetText("no_higher_city_class"));
			} else {
				cityLevelUpInfoLabel.text = "[ff0011]您已经升到最高级领地啦[-]";
			}
			subCityRequireInfoLabel.gameObject.SetActive(false);
		}
		
		int index = 0;
		// Each pair's first value is a building id; e.g. two needed buildings and four slots show
		// slots 0 and 1 and hide 2 and 3.
		foreach (Pair<int, int> pair in City.CityLevelData.NeedBuildingList) {
			cityLevelUpBuildingItems[index].Building = GameSystem.Buildings[(BuildingId)pair.d1];
			cityLevelUpBuildingItems[index].gameObject.SetActive(true);
			index ++;
		}
		
		for(;index < cityLevelUpBuildingItems.Length; index++) {
			cityLevelUpBuildingItems[index].gameObject.SetActive(false);
		}
		
		cityNameLabel.text = Player.PlayerName + City.CityClassText;
		
		// The button is shown while the city level is below the table's entry count minus one.
		buttonPreviewUpgrade.SetActive(City.CityLevel < DataManager.GetCityLevelDatas().list.Count - 1);
	}
	
	
	/// <summary>
	/// The threshold is half the sub-city limit with integer division, e.g. limit 5 gives 2;
	/// reaching it picks the first color tag for the number, falling short picks the second.
	/// </summary>
	void RefreshSubCityRequireInfo() {
		if (City.SubCityCount >= City.CityLevelData.SubcityLimit / 2) {
			subCityRequireInfoLabel.text = string.Format("[ff0011]" + LocalizationTool.GetText("sub_city_amount_") + "[-]", 
			"[5e8621]" + (City.CityLevelData.SubcityLimit / 2).ToString() + "[-]");
		}
		else {
			subCityRequireInfoLabel.text = string.Format("[ff0011]" + LocalizationTool.GetText("sub_city_amount_") + "[-]", 
			"[BB0000]" + (City.CityLevelData.SubcityLimit / 2).ToString() + "[-]");
		}
	}
	
	
	/// <summary>
	/// Upper ids above 10000 take the player text; otherwise the NPC city's Satrap hero id is
	/// looked up, and the state-NPC text is used only when hero data comes back for it.
	/// </summary>
	void PlayerUpperChanged() {
		if(Player.UpperId > 10000) {
			cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_player"), 
				Player.BelongStateText, Player.BelongAreaText, string.Empty, Player.UpperPlayerNameText);
		} else {
			NPCCityData npcData = DataManager.GetNPCCityData(Player.UpperId);
			// Stays 0 when no NPC city data exists for the id.
			int heroId = 0;
			if(npcData != null) 
				heroId = npcData.Satrap;
			HeroData heroData = DataManager.GetHeroData(heroId);
			if(heroData == null) {
				cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_normal_npc"), 
				Player.BelongStateText, Player.BelongAreaText);
			} else {
				cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_state_npc"), 
				Player.BelongStateText, Player.BelongAreaText, Player.UpperPlayerNameText);
			}
		}
	}
	
	void TotalBuildingChanged() {
		buildingNumberItem.NumberText = GameSystem.TotalBuildingCount.ToString();
	}
	
	void TotalPopulationChanged() {
		populationNumberItem.NumberText = string.Format("{0}/{1}", GameSystem.TotalPopulation, GameSystem.TotalPopulationLimit);
	}
	/// <summary>
	/// Uses the count carried by the event rather than re-reading the game system.
	/// </summary>
	void CivilianCountChanged(Population population) {
		civilianNumberItem.NumberText = population.PopulationCount.ToString();
	}
	void TotalWorkerChanged() {
		workerNumberItem.NumberText = GameSystem.TotalWorkerCount.ToString();
	}
	void TotalSoldierChanged() {
		soldierNumberItem.NumberText = GameSystem.TotalSoldierCount.ToString();
	}
	void TotalHeroChanged() {
		heroNumberItem.NumberText = GameSystem.CurrentOwnedHeroCount.ToString();
	}
	
	/// <summary>
	/// A fetch is sent only when expanding, when the throttle has expired, and when the city class
	/// is at least 2.
	/// </summary>
	public void SubCityOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		subCityExpand = !subCityExpand;
		
		if(subCityExpand && getSubCityTimer < 0) {
			if(City.CityClass >= 2)
				NetworkManager.GetSubCityInfo(GetSubCityInfoFinish);
		}
	}
	
	public void PreviewLevelUpButtonOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(City.CityLevel + 1, isPreview: true);
	}
	
	/// <summary>
	/// On a success code the sub-city list is rebuilt from "subs" and the throttle is started; on
	/// any other code nothing changes and the timer stays as it was.
	/// </summary>
	public void GetSubCityInfoFinish(JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log("GetSubCityInfoFinish --------------- with code:" + code + " data:" + data);
		if(NetworkManager.CODE_OK == code) {
			// Cleared first so the server list replaces the old one instead of adding to it.
			City.SubCitys.Clear();
			
			JsonArray arrSub = data["subs"] as JsonArray;
			foreach(JsonObject obj in arrSub) {
				SubCity subCity = new SubCity();
				subCity.name = System.Convert.ToString(obj["subNick"]);
				subCity.level = System.Convert.ToInt32(obj["subLevel"]);
				subCity.playerId = System.Convert.ToInt32(obj["uid"]);
				subCity.tbid = System.Convert.ToInt32(obj["tbid"]);
				
				City.SubCitys.Add(subCity);
			}
			
			// The count is taken from the rebuilt list so it always matches the entries just read.
			City.SubCityCount = City.SubCitys.Count;
			
			// Starts the 30-second throttle; time only runs down while the page is visible.
			getSubCityTimer = GET_SUBCITY_INTERVAL;
		}
	}
}
