/*
 * Shows a horizontally paged view of hero details, with each page 720 units wide, and reuses at
 * most three item views that a wrap content fills as the user scrolls. SetContent resizes that
 * pool, taking items from a recycle queue or the prefab and parking extra items under the recycle
 * transform. It then moves the scroll view to the chosen hero's page and starts the wrap content.
 * After the next LateUpdate, the following Update re-places the items through
 * CorrectHeroItemPosition. Drag callbacks snap the view to whole pages and refresh the arrow
 * indicator, and ten preloaded level-up effects are reused by HeroLevelUpAnimation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroDetailUI : BaseUI
{
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	public UIGrid grid;
	public Transform recycle;

	List<Hero> heroList;
	/// <summary>
	/// Items currently inside the wrap content; SetContent keeps this count at the smaller of the
	/// hero count and three.
	/// </summary>
	List<HeroDetailItem> heroDetailItemList = new List<HeroDetailItem>(3);
	/// <summary>
	/// Items taken out of the wrap content and parented under recycle; AddHeroDetailItem reuses
	/// these before it instantiates the prefab.
	/// </summary>
	Queue<HeroDetailItem> recycledHeroDetailItem = new Queue<HeroDetailItem>(3);
	GameObject heroDetailItemPrefab;

	/// <summary>
	/// Page index and clip offset recorded when a drag starts, so the drag-finish handler can
	/// compare against them.
	/// </summary>
	int dragStartPageIndex;
	Vector2 dragStartPos;
	int targetPageIndex;

	public ArrowIndicatorItem arrowIndicatorItem;
	public GameObject effect;
	GameObject heroLevelUpVFX;
	List<LevelUpVFX> heroLevelUpVFXList = new List<LevelUpVFX>();
	/// <summary>
	/// Index of the last effect that was started from an idle slot; it is used only when all ten
	/// effects are busy.
	/// </summary>
	int lastPlayedVFXId;

	/// <summary>
	/// isNeedToCorrect is set by SetContent and turned into needToCorrect by LateUpdate, so the
	/// correction runs in a later Update.
	/// </summary>
	bool isNeedToCorrect;
	bool needToCorrect;
	int lastInitIndex;

	public List<HeroDetailItem> HeroDetailItemList
	{
		get { return heroDetailItemList; }
	}
	
	// Use this for initialization
	void Start()
	{
		UISystem.Instance.heroDetailUI = this;
		pageGameObject.SetActive(false);

		wrapContent.onInitializeItem += OnInitializaItem;
		scrollView.onDragStarted += HandleOnDragStarted;
		scrollView.onDragFinished += HandleOnDragFinished;

		heroLevelUpVFX = Resources.Load("FX/fx_hero_level_up") as GameObject;
		for (int index = 0; index < 10; index++)
		{
			GameObject vfx = NGUITools.AddChild(effect, heroLevelUpVFX);
			LevelUpVFX levelUpVFX = vfx.GetComponent<LevelUpVFX>();
			heroLevelUpVFXList.Add(levelUpVFX);
		}
	}

	public void SetContent(List<Hero> heroList, Hero initHero)
	{
		wrapContent.gameObject.SetActive(true);
		wrapContent.enabled = true;

		scrollView.DisableSpring();
		scrollView.currentMomentum = Vector3.zero;
		initHero.HasNofity = false;
		UISystem.Instance.mainUI.CheckHomeButtonShake();
		this.heroList = heroList;

		// Add Item Behaviour
		while (heroList.Count > heroDetailItemList.Count && heroDetailItemList.Count < 3)
		{
			AddHeroDetailItem();
		}

		// Shrinks the pool when there are fewer heroes than items; for example, two heroes with
		// three items recycles the last item.
		while (heroList.Count < heroDetailItemList.Count)
		{
			RecycleLastHeroDetailItem();
		}

		// Reposition Wrapcontent to accpet the odd condision
		int initIndex = heroList.IndexOf(initHero);
		Vector3 newPos = scrollView.transform.localPosition;
		// Example: initIndex 2 and a current x of -100 give newPos.x = -(1440 - 100) = -1340,
		// which is passed to MoveRelative.
		newPos.x = -((initIndex) * 720 - Mathf.Abs(scrollView.transform.localPosition.x));
		scrollView.MoveRelative(newPos);

		if (heroList.Count == 1)
		{
			heroDetailItemList[0].Hero = initHero;
		}

		// Fire Wrap Content
		wrapContent.enabled = true;
		wrapContent.minIndex = 0;
		// Limits the wrap content's real indices to valid heroList positions.
		wrapContent.maxIndex = heroList.Count - 1;
		wrapContent.SortBasedOnScrollMovement();
		wrapContent.WrapContent();

		isNeedToCorrect = true;
		lastInitIndex = initIndex;

		// Sroll View
		//--If 內容物只有 1 hero 則禁止其拖動 反則 允許其拖動
		scrollView.disableDragIfFits = heroList.Count == 1;
		scrollView.enabled = heroList.Count > 1;
		
		// Page Index Indicator
		bool leftArrowEnable = true;
		bool rightArrowEnable = true;
		// On the first page the left arrow is hidden and on the last page the right arrow is
		// hidden, so a single hero hides both.
		if (initIndex == 0)
		{
			leftArrowEnable = false;
		}
		
		if (initIndex == heroList.Count - 1)
		{
			rightArrowEnable = false;
		}
		
		arrowIndicatorItem.UpdateArrow(leftArrowEnable, rightArrowEnable);
	}
	
	/// <summary>
	/// The prefab is loaded once and cached, a new item is named after the grid's child count, and
	/// its panel depth is set one above the scroll view.
	/// </summary>
	void AddHeroDetailItem()
	{
		HeroDetailItem heroDetailItem = null;
		
		if (recycledHeroDetailItem.Count > 0)
		{
			heroDetailItem = recycledHeroDetailItem.Dequeue();
			heroDetailItem.transform.parent = wrapContent.transform;
		}
		else
		{
			if (heroDetailItemPrefab == null)
				heroDetailItemPrefab = Resources.Load("Prefab/HeroDetailItem") as GameObject;

			GameObject col = NGUITools.AddChild(wrapContent.gameObject, heroDetailItemPrefab);
			col.name = wrapContent.GetComponent<UIGrid>().GetChildList().Count.ToString();
			heroDetailItem = col.GetComponent<HeroDetailItem>();

			// Follow parent panel depth
			heroDetailItem.HandlePanelDepth(scrollView.GetComponent<UIPanel>().depth + 1);
		}
		
		heroDetailItemList.Add(heroDetailItem);
	}
	
	/// <summary>
	/// Callers invoke this only while the pool holds more items than there are heroes, so the list
	/// is never empty here.
	/// </summary>
	void RecycleLastHeroDetailItem()
	{
		HeroDetailItem heroDetailItem = heroDetailItemList[heroDetailItemList.Count - 1];
		heroDetailItemList.RemoveAt(heroDetailItemList.Count - 1);
		recycledHeroDetailItem.Enqueue(heroDetailItem);
		
		heroDetailItem.transform.parent = recycle;
	}

	public void ButtonCloseOnClick()
	{
		SetPageVisible(false, 0, 0);
	}

	/// <summary>
	/// Places item i at page indexOffset + i, at x = page * 720; a page past the end wraps back by
	/// the pool size. Example: with five heroes, three items and an offset of 4, the items get
	/// heroes 4, 2 and 3 at x = 2880, 1440 and 2160. An offset of 0 only nudges the view.
	/// </summary>
	void CorrectHeroItemPosition(int indexOffset)
	{
		if (indexOffset > 0)
		{
			for (int i = 0; i < heroDetailItemList.Count; i++)
			{
				if (indexOffset + i >= heroList.Count)
				{
					if ((indexOffset + i) - heroDetailItemList.Count >= 0)
					{
						Vector3 oldPos = heroDetailItemList[i].transform.localPosition;
						int realIndex = (indexOffset + i) - heroDetailItemList.Count;
						oldPos.x = Convert.ToSingle(realIndex * 720);
						heroDetailItemList[i].transform.localPosition = oldPos;
						heroDetailItemList[i].gameObject.SetActive(true);
						OnInitializaItem(heroDetailItemList[i].gameObject, 0, realIndex);
					}
					else
					{
						Vector3 oldPos = heroDetailItemList[i].transform.localPosition;
						oldPos.x = Convert.ToSingle(((indexOffset + i) - heroDetailItemList.Count) * 720);
						heroDetailItemList[i].transform.localPosition = oldPos;
						heroDetailItemList[i].gameObject.SetActive(true);
					}
				}
				else
				{
					Vector3 oldPos = heroDetailItemList[i].transform.localPosition;
					oldPos.x = Convert.ToSingle((indexOffset + i) * 720);
					heroDetailItemList[i].transform.localPosition = oldPos;
					heroDetailItemList[i].gameObject.SetActive(true);
					OnInitializaItem(heroDetailItemList[i].gameObject, 0, indexOffset + i);
				}
			}
		}
		// The two moves cancel out, so the net position does not change.
		scrollView.MoveRelative(Vector3.left);
		scrollView.MoveRelative(Vector3.right);
	}
	
	/// <summary>
	/// Called by the wrap content and by CorrectHeroItemPosition; it ignores indices outside
	/// heroList.
	/// </summary>
	void OnInitializaItem(GameObject go, int wrapIndex, int realIndex)
	{
		if (realIndex >= 0 && realIndex < heroList.Count)
		{
			HeroDetailItem heroDetailItem = go.GetComponent<HeroDetailItem>();
			heroDetailItem.Hero = heroList[realIndex];
			UISystem.Instance.mainUI.CheckHomeButtonShake();
		}
	}

	void HandleOnDragStarted()
	{
		// Example: a clip offset x of 1500 rounds 2.08 to page 2.
		dragStartPageIndex = Mathf.RoundToInt(scrollView.panel.clipOffset.x / 720f);
		dragStartPos = scrollView.panel.clipOffset;
	}

	void HandleOnDragFinished()
	{
		// A touch that moved 100 units or less horizontally snaps back to the starting page.
		if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) <= 100f)
		{
			targetPageIndex = dragStartPageIndex;
		}
		else
		{
			// A squared distance above 10 means the clip offset moved by more than about 3.16
			// units.
			float delta = (scrollView.panel.clipOffset - dragStartPos).sqrMagnitude;
			if (delta > 10f)
			{
				float currentPageIndex = scrollView.panel.clipOffset.x / 720f;
				float dragDeltaPageIndex = currentPageIndex - dragStartPageIndex;
				// The sign of the drag picks the neighbouring page, so one drag moves at most one
				// page, and the result is clamped into range.
				if (dragDeltaPageIndex > 0.01f)
				{
					targetPageIndex = dragStartPageIndex + 1;
				}
				else
				{
					targetPageIndex = dragStartPageIndex - 1;
				}

				targetPageIndex = Mathf.Clamp(targetPageIndex, 0, heroList.Count - 1);
			}
			else
			{
				targetPageIndex = dragStartPageIndex;
			}
		}

		heroList[targetPageIndex].HasNofity = false;
		// Example: a clip offset of 1500 with target page 2 gives an offset of 60; moving the
		// transform by +60 brings the clip offset back to 1440.
		float offset = scrollView.panel.clipOffset.x - targetPageIndex * (720);

		Vector3 target = scrollView.transform.localPosition + new Vector3(offset, 0f, 0f);
		SpringPanel.Begin(scrollView.gameObject, target, 10f);

		bool leftArrowEnable = true;
		bool rightArrowEnable = true;
		if (targetPageIndex == 0)
		{
			leftArrowEnable = false;
		}

		if (targetPageIndex == heroList.Count - 1)
		{
			rightArrowEnable = false;
		}

		arrowIndicatorItem.UpdateArrow(leftArrowEnable, rightArrowEnable);
	}

	/// <summary>
	/// Starts the first idle effect; if all ten are playing, it restarts the one after the last
	/// idle-started effect, wrapping from 9 to 0.
	/// </summary>
	public void HeroLevelUpAnimation()
	{
		bool flag = false;
		for (int index = 0; index < 10; index++)
		{
			if (!heroLevelUpVFXList[index].IsPlay)
			{
				heroLevelUpVFXList[index].PlayAnimation();
				flag = true;
				lastPlayedVFXId = index;
				break;
			}
		}

		if (!flag)
		{
			int nextAnimationIndex = lastPlayedVFXId >= 9 ? 0 : lastPlayedVFXId + 1;
			heroLevelUpVFXList[nextAnimationIndex].PlayAnimation();
		}
	}

	//--For Fix Animation Order
	void LateUpdate()
	{
		if (isNeedToCorrect)
		{
			needToCorrect = true;
			isNeedToCorrect = false;
		}
	}
	
	void Update()
	{
		// While the page is hidden, needToCorrect stays set, so the correction runs once the page
		// becomes visible.
		if (IsVisible && needToCorrect)
		{
			CorrectHeroItemPosition(lastInitIndex);
			needToCorrect = false;
		}
	}
	
	public void HeroDetailHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_heroDetail"), LocalizationTool.GetText("help_title_heroDetail"));
	}
}
