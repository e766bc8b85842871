/*
 * Lists heroes of one quality tier (S, A, B, C mapped to quality 4, 3, 2, 1) in a grid built from
 * pooled HeroItem objects, and shows the GouYu resource count. Switching tabs reuses items already
 * in the grid, then parked items, and only then instantiates the prefab. Leftover items are moved
 * under the recycle transform. The grid orders items with SortByHeroIdAndGained, and heroList
 * holds the gained heroes of the shown tier plus any later gain and lose events.
 */
using SLGSanGuo.DataClass;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroUI : BaseUI
{
    public UIButtonStateEx buttonS, buttonA, buttonB, buttonC;
    public List<UILabel> nameLabelList = new List<UILabel>();
    public List<UILabel> nameShadowLabelList = new List<UILabel>();
    public List<UISprite> nationSpriteList = new List<UISprite>();
    public List<UISprite> outlineSpriteList = new List<UISprite>();
    public List<UISprite> bgSpriteList = new List<UISprite>();
    public List<UISprite> fgSpriteList = new List<UISprite>();

    public UIGrid grid;
    public UIScrollView scrollView;
    public Transform recycle;
    /// <summary>
    /// Loaded in Init, which must run before SwitchButton can create new items.
    /// </summary>
    private GameObject heroItemPrefab;

    /// <summary>
    /// Items currently parented to the grid, in the order they were assigned during the last
    /// SwitchButton.
    /// </summary>
    private List<HeroItem> heroItemList;
    /// <summary>
    /// Parked items under the recycle transform, reused from the end of the list before any new
    /// instance is made.
    /// </summary>
    private List<HeroItem> inActiveHeroItemList;

    public UILabel gouyuLabel;

    private List<Hero> heroList = new List<Hero>();

    public List<Hero> HeroList
    {
        get
        {
            return heroList;
        }
    }

    private void Start()
    {
        UISystem.Instance.heroUI = this;
        pageGameObject.SetActive(false);
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort = SortByHeroIdAndGained;

        // Indexed by hero quality: position 0 has no handler and positions 1 to 4 open tabs C, B,
        // A and S, so the order must match the quality values used in SwitchButton.
        heroQualityButtonClickMethod.Add(null);
        heroQualityButtonClickMethod.Add(ButtonOnClick_C);
        heroQualityButtonClickMethod.Add(ButtonOnClick_B);
        heroQualityButtonClickMethod.Add(ButtonOnClick_A);
        heroQualityButtonClickMethod.Add(ButtonOnClick_S);
    }

    /// <summary>
    /// Heroes with HeroData.Type 2, 9 or 4 are skipped here and in SwitchButton, so their gain and
    /// loss never touch heroList.
    /// </summary>
    public void Init()
    {
        heroItemPrefab = Resources.Load("Prefab/HeroItem") as GameObject;
        heroItemList = new List<HeroItem>();
        inActiveHeroItemList = new List<HeroItem>();
        heroList = new List<Hero>(GameSystem.Heros.Count);

        foreach (Hero currentHero in GameSystem.Heros.Values)
        {
            if (currentHero.HeroData.Type != 2 && currentHero.HeroData.Type != 9 && currentHero.HeroData.Type != 4)
            {
                currentHero.Event_Gain += GainHero;
                currentHero.Event_Lose += LoseHero;
            }
        }

        // Builds the first tier list so heroItemList is populated before the page is first shown.
        SwitchButton(buttonS);

        GameSystem.Resources[ResourceId.GouYu].Event_CountChanged += UpdateGouYu;
        UpdateGouYu(null);
    }

    private void Update()
    {
        // During this tutorial step the scroll view is disabled so the list cannot be dragged;
        // nothing in this class enables it again.
        if (IsVisible && TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
        {
            scrollView.enabled = false;
        }
    }

    readonly List<Action> heroQualityButtonClickMethod = new List<Action>(5);

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            grid.Reposition();

            // Opens the tab of the first hero, in dictionary enumeration order, that has a pending
            // notification; the tutorial check below can still override it with the S tab.
            foreach (Hero currentHero in GameSystem.Heros.Values)
            {
                if (currentHero.HasNofity)
                {
                    heroQualityButtonClickMethod[currentHero.HeroData.Quality]();
                    break;
                }
            }

            if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
            {
                ButtonOnClick_S();
            }

            UISystem.Instance.mainUI.CheckHomeButtonShake();
        }
    }

    public void ButtonOnClick_S()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonS);
    }

    public void ButtonOnClick_A()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonA);
    }

    public void ButtonOnClick_B()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonB);
    }

    public void ButtonOnClick_C()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchButton(buttonC);
    }

    /// <summary>
    /// Presses only the chosen tab, then rebuilds the grid with that tier's heroes. Any button
    /// other than S, A or B falls through to quality 1.
    /// </summary>
    public void SwitchButton(UIButtonStateEx showButton)
    {
        buttonS.Press = false;
        buttonA.Press = false;
        buttonB.Press = false;
        buttonC.Press = false;

        showButton.Press = true;
        int currentQuality = 1;

        if (showButton == buttonS)
        {
            currentQuality = 4;
        }
        else if (showButton == buttonA)
        {
            currentQuality = 3;
        }
        else if (showButton == buttonB)
        {
            currentQuality = 2;
        }
        else
        {
            currentQuality = 1;
        }

        heroList.Clear();
        int heroItemIndex = 0;
        HeroItem heroItem = null;

        foreach (Hero currentHero in GameSystem.Heros.Values)
        {
            if (currentHero.HeroData.Type != 2 && currentHero.HeroData.Type != 9 && currentHero.HeroData.Type != 4 && currentHero.HeroData.Quality == currentQuality)
            {
                if (heroItemIndex < heroItemList.Count)
                {
                    heroItem = heroItemList[heroItemIndex];
                    heroItem.gameObject.SetActive(true);
                    //add for change heroItem's parent to grid
                    heroItem.gameObject.transform.parent = grid.gameObject.transform;
                }
                else if (inActiveHeroItemList.Count > 0)
                {
                    heroItem = inActiveHeroItemList[inActiveHeroItemList.Count - 1];
                    inActiveHeroItemList.RemoveAt(inActiveHeroItemList.Count - 1);
                    heroItem.gameObject.SetActive(true);
                    heroItem.gameObject.transform.parent = grid.gameObject.transform;
                    heroItemList.Add(heroItem);
                }
                else
                {
                    GameObject heroItemObject = NGUITools.AddChild(grid.gameObject, heroItemPrefab);
                    heroItem = heroItemObject.GetComponent<HeroItem>();
                    heroItemList.Add(heroItem);
                }

                heroItem.Hero = GameSystem.Heros[currentHero.Id];
                if (heroItem.Hero.Gained)
                {
                    heroList.Add(heroItem.Hero);
                }

                heroItemIndex++;
            }
        }

        // Items beyond the number needed for this tier are reparented under recycle and parked;
        // they are not deactivated, only moved out of the grid.
        for (; heroItemIndex < heroItemList.Count; heroItemIndex++)
        {
            heroItemList[heroItemIndex].transform.parent = recycle;
            inActiveHeroItemList.Add(heroItemList[heroItemIndex]);
        }

        // Removal is done in a separate pass because removing inside the loop above would shift
        // the indices it walks.
        foreach (HeroItem deactiveHeroItem in inActiveHeroItemList)
        {
            heroItemList.Remove(deactiveHeroItem);
        }

        grid.Reposition();
        scrollView.ResetPosition();
    }

    private void GainHero(Hero hero)
    {
        heroList.Add(hero);
    }

    private void LoseHero(Hero hero)
    {
        heroList.Remove(hero);
    }

    /// <summary>
    /// Custom grid comparator that weights keys so the larger factor decides first: composite-ready
    /// (10,000,000), then gained (1,000,000), then quality (100,000), then ascending id. For
    /// example, gained hero 1005 against ungained 1002 gives 3 − 1,000,000 = −999,997, so the
    /// gained one comes first. The weighting holds only while id and quality differences stay below
    /// the next weight.
    /// </summary>
    public int SortByHeroIdAndGained(Transform a, Transform b)
    {
        Hero hero1 = a.GetComponent<HeroItem>().Hero;
        Hero hero2 = b.GetComponent<HeroItem>().Hero;

        int index1 = Convert.ToInt32(hero1.Id);
        int index2 = Convert.ToInt32(hero2.Id);

        int quality = hero1.HeroData.Quality * 100000;
        int quality2 = hero2.HeroData.Quality * 100000;

        int gained = hero1.Gained ? 1000000 : 0;
        int gained2 = hero2.Gained ? 1000000 : 0;

        // Counts as composite-ready when the soul count reaches the evolution consume count and
        // ELevel is −1.
        int canComposite = (hero1.HeroSoul.Count >= hero1.HeroEvolutionData.ConsumeCount && hero1.ELevel == -1) ? 10000000 : 0;
        int canComposite2 = (hero2.HeroSoul.Count >= hero2.HeroEvolutionData.ConsumeCount && hero2.ELevel == -1) ? 10000000 : 0;

        return index1 - index2 - (quality - quality2) - (gained - gained2) - (canComposite - canComposite2);
    }

    public void UpdateGouYu(Resource whichResource)
    {
        gouyuLabel.text = GameSystem.Resources[ResourceId.GouYu].ResourceCount.ToString();
    }

    public void GouYuOnClick()
    {
        UISystem.ShowResourceDescDialog(GameSystem.Resources[ResourceId.GouYu]);
    }

    /// <summary>
    /// Returns the first gained item in heroItemList order, which follows the hero enumeration
    /// order in SwitchButton rather than the grid's sorted layout, or null if none of the shown
    /// heroes is gained.
    /// </summary>
    public GameObject GetFirstGainedHeroItem()
    {
        foreach (HeroItem heroItem in heroItemList)
        {
            if (heroItem.Hero.Gained)
            {
                return heroItem.gameObject;
            }
        }
        return null;
    }
}
