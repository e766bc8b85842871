/*
 * Drives the city screen: three tap-to-collect resource spots with one-second cooldowns, a "crazy
 * collect" slider that fills one step per collect, a city level-up entry, protection badges, and
 * the city art that swaps with city level. Init must run once to subscribe to game events and
 * restore saved slider progress; Update then runs the cooldowns. Manual collects add to local
 * counts at once and keep per-resource tallies that SyncManualCollectedResource later sends to the
 * server. A crazy collect runs a five-second tween that adds resources in bursts, then syncs once
 * the fly-in animations end. In every sync, the server's returned totals overwrite the local
 * counts.
 */
using GOLib.Common;
using SimpleJson;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class CityContent : MonoBehaviour
{
    private const float RES_COOLDOWN_TOTAL_TIME = 1f;

    /// <summary>
    /// Seconds left before each spot can be collected again; a value of zero or less means it is
    /// ready.
    /// </summary>
    private float[] coolDownTimers = new float[3];    //[0]:wood [1]:wheat [2]:stone
    /// <summary>
    /// Manual collects not yet confirmed by the server; a successful sync resets them to zero, and
    /// a failed one keeps them so they are sent again.
    /// </summary>
    private int[] resCollectCounts = new int[3];  //[0]:wood [1]:wheat [2]:stone
    private int[] crazyCollectCounts = new int[3];  //[0]:wood [1]:wheat [2]:stone

    private ResourceId[] resIdArray = { ResourceId.Wood, ResourceId.Wheat, ResourceId.Stone };
    /// <summary>
    /// Parallel to resIdArray by position; the server receives the ids in this order, and its
    /// returned newNums are read back in the same order.
    /// </summary>
    private int[] resIdIntArray = { 1004, 1002, 1005 };

    #region original prefab descriptions

    public UISprite[] citySprites;

    public UITexture[] cityLevelTextures;

    public GameObject[] cityLevelAppearance;

    public GameObject[] cityLevelForest;

    public GOLib.Common.Tag[] cityMapObjects;

    public UIGrid buttonGrid;

    public GameObject strollReadyIcon;

    public GameObject cityLevelupButton;

    public GameObject cityProtectedButton;

    public GameObject cityNewbProtectedButton;

    public UISlider crazyCollectSlider;

    public UIScale crazyCollectSliderScale;

    public UISprite crazyCollectTitleDisactiveSprite;

    public UISprite crazyCollectTitleActiveSprite;

    public UIShake[] coolDownShakes;

    public UISprite[] coolDownSprites;

    #endregion

    public bool CrazyCollectVisible
    {
        // The slider's parent object is shown or hidden as a whole, so this reads and writes that
        // parent's active state.
        get { return crazyCollectSlider.transform.parent.gameObject.activeSelf; }
        set { crazyCollectSlider.transform.parent.gameObject.SetActive(value); }
    }

    private int crazyCollectProgress;

    public int CrazyCollectProgress
    {
        get { return crazyCollectProgress; }
        // Progress runs 0 to 100 and maps to slider values 0 to 1, so 100 manual collects fill the
        // bar; for example, 37 gives 0.37. Each assignment is also saved to the player profile.
        set
        {
            crazyCollectProgress = value;

            crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100f;

            PlayerProfile.SaveCrazyCollectProgress(crazyCollectProgress);
        }
    }

    private int crazyCollectAmount;
    private int crazyIntervalCount;
    private bool crazyCallbackRegistered;

    private void Start()
    {
        // Hooks the slider's change event so the title and pulse follow the slider whenever its
        // value changes.
        EventDelegate.Add(crazyCollectSlider.onChange, new EventDelegate.Callback(CrazyCollectSliderValueChanged));
    }

    private void Update()
    {
        // Runs each cooldown down on real time. The fill shrinks from 1 to 0 across the one-second
        // cooldown: after 0.25 s the timer is 0.75, so the fill is 0.75. When the timer crosses
        // zero, the spot starts shaking again to show it is ready.
        for (int i = 0; i < coolDownTimers.Length; i++)
        {
            if (coolDownTimers[i] > 0)
            {
                coolDownTimers[i] = coolDownTimers[i] - RealTime.deltaTime;

                coolDownSprites[i].fillAmount = coolDownTimers[i] / RES_COOLDOWN_TOTAL_TIME;

                if (coolDownTimers[i] <= 0)
                {
                    SetResourceReadyForCollect(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to the events that can change the badges or the city art, so they refresh without
    /// polling. These lambdas are added with no matching removal, so calling Init more than once
    /// would add duplicate handlers.
    /// </summary>
    public void Init()
    {
        UpdateCityAppearance();
        CheckCityUpgradeNotify();
        CheckStrollNotify();

        foreach (Building building in GameSystem.Buildings.Values)
        {
            building.Event_LevelChanged += item =>
            {
                CheckCityUpgradeNotify();
            };
        }

        City.Instance.Event_SubCityCountChanged += CheckCityUpgradeNotify;
        City.Instance.Event_LevelChanged += () =>
        {
            CheckCityUpgradeNotify();
        };

        Player.Instance.Event_APChanged += () =>
        {
            CheckStrollNotify();
        };

        Player.Instance.Event_OutPKTimeChanged += () =>
        {
            CheckProtectedNotify();
        };

        Player.Instance.Event_NewbProtectedStateChanged += CheckNewbProtectedNotify;

        TutorialManager.Instance.Event_AfterIndexChange += CheckNewbProtectedNotify;

        City.Instance.Event_LevelChanged += UpdateCityAppearance;

        // Starts with every spot ready: no cooldown overlay, and every spot shaking.
        foreach (UISprite sprite in coolDownSprites)
        {
            sprite.fillAmount = 0;
        }

        foreach (UIShake shake in coolDownShakes)
        {
            shake.StartShake(true);
        }

        // Writes the field directly rather than the property, so restoring the saved value does
        // not save it again.
        crazyCollectProgress = PlayerProfile.LoadCrazyCollectProgress();
        crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100f;

        CheckProtectedNotify();

        CheckNewbProtectedNotify();

        if(Player.IsInvadeLosed)
        {
            Player.IsInvadeLosed = false;
        }
    }

    public void CheckProtectedNotify()
    {
        // Only shows the badge while protection time remains; every Check method below then asks
        // the grid to reposition, so visible buttons close up any gap left by a hidden one.
        cityProtectedButton.SetActive(Player.GetLeftOutPKTime().TotalSeconds > 0);
        buttonGrid.repositionNow = true;
    }

    public void CheckCityUpgradeNotify()
    {
        cityLevelupButton.SetActive(City.CheckUpgrade());
        buttonGrid.repositionNow = true;
    }

    public void CheckNewbProtectedNotify()
    {
        cityNewbProtectedButton.SetActive(Player.ShowNewbProtectedTime());
        buttonGrid.repositionNow = true;
    }

    public void CheckStrollNotify()
    {
        strollReadyIcon.SetActive(true);    //暂时一直闪
    }

    public void SetResourceReadyForCollect(int resArrayIndex, bool ready)
    {
        if (ready)
        {
            coolDownShakes[resArrayIndex].StartShake(true);
        }
        else
        {
            coolDownShakes[resArrayIndex].StopShake();
        }
    }

    public void ButtonFarmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);

        TryToCollectResource(ResourceId.Wheat);
    }

    public void ButtonMineOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);

        TryToCollectResource(ResourceId.Stone);
    }

    public void ButtonForestOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);

        TryToCollectResource(ResourceId.Wood);
    }

    /// <summary>
    /// The id must be one of the three in resIdArray, because its position there selects the timer,
    /// tally, shake and sprite. A tap during cooldown does nothing. A successful tap adds one to
    /// the local count at once, starts a one-second cooldown, and adds one to the pending server
    /// tally.
    /// </summary>
    public void TryToCollectResource(ResourceId resourceId)
    {
        int index = Array.IndexOf(resIdArray, resourceId);

        if (coolDownTimers[index] <= 0)
        {
            CrazyCollectProgress = CrazyCollectProgress + 1;

            SetResourceReadyForCollect(index, false);

            crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100f;

            coolDownTimers[index] = RES_COOLDOWN_TOTAL_TIME;
            resCollectCounts[index]++;

            GameSystem.ChangeResourceCount(resourceId, 1);
            UISystem.DisplayResourceChanged(GameSystem.Resources[resourceId], 1);
        }
    }

    //-goto city level up ui
    public void ButtonLevelUpOnClick()
    {
        // At city level 0 the upgrade runs at once, with no dialog. At higher levels a Yes/No
        // dialog names the next level, and the tutorial moves forward if it is waiting on this
        // step.
        if (City.CheckUpgrade())
        {
            if (City.CityLevel > 0)
            {
                UISystem.ShowDialog(string.Format(LocalizationTool.GetText("confirm_city_level_up_to_"), City.GetCityLevelNameText(City.CityLevel + 1))
                    , null
                    , ConfirmStyle.YesNo
                    , XiaoChanStyle.normal
                    , new Action<bool>(ConfirmCityLevelUp)
                    );

                if (TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeCityAgain)
                {
                    TutorialManager.NextStep();
                }
            }
            else
            {
                ConfirmCityLevelUp(true);
            }
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("city_levelup_condition_not_fit"), string.Empty, ConfirmStyle.Yes);
        }
    }

    private void ConfirmCityLevelUp(bool flag)
    {
        if (flag)
        {
            // The level-up sound plays only once the tutorial has reached a set step; the upgrade
            // itself runs either way.
            if (TutorialManager.CurrentIndex >= TutorialManager.Index_GotoBuildingAgain)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_levelup_city);
            }

            City.Upgrade();
        }
    }

    //-crazy collect on click
    public void ButtonCrazyCollectOnClick()
    {
        // The first UIWidget found under the slider is treated as its background. Taps count only
        // while it is more than 75% opaque.
        UIWidget widget = crazyCollectSlider.GetComponentsInChildren<UIWidget>()[0];//background

        if (widget.alpha > 0.75f)
        {
            if (crazyCollectSlider.value >= 1)  //slider滑动完成
            {
                // Clears the burst total and the saved progress (through the property), then
                // tweens a value from 0 to 100 over 5 s. CrazyCollectUpdate turns that value into
                // resource gains.
                crazyCollectAmount = 0;
                CrazyCollectProgress = 0;

                TweenValue tweener = TweenValue.Begin(gameObject, 5f, 100f);
                tweener.from = 0;

                // The flag makes sure the update and finish callbacks are added only once for this
                // component, so repeated crazy collects do not stack duplicate handlers.
                if (!crazyCallbackRegistered)
                {
                    crazyCallbackRegistered = true;
                    EventDelegate.Add(tweener.onUpdate, new EventDelegate.Callback(CrazyCollectUpdate));
                    EventDelegate.Add(tweener.onFinished, new EventDelegate.Callback(CrazyCollectFinish));
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("crazy_collection_unready"), string.Empty, ConfirmStyle.Yes);
            }
        }
    }

    public void ButtonProtectedOnClick()
    {
        UISystem.ShowProtectDescDialog();
    }

    public void ButtonNewBProtectedOnClick()
    {
        UISystem.ShowNewbProtectDescDialog();
    }

    private void CrazyCollectUpdate()
    {
        // Acts on every third tween update only, so resources come in bursts. Each burst adds the
        // rise in the rounded tween value since the last burst: if the value was 12 and is now 19,
        // each of the three resources gains 7. Each burst also plays a fly-in from its spot.
        if (crazyIntervalCount++ % 3 == 0)
        {
            TweenValue tweenValue = UITweener.current as TweenValue;

            int currentAmount = Mathf.RoundToInt(tweenValue.value);

            int appendAmount = currentAmount - crazyCollectAmount;

            crazyCollectAmount = currentAmount;

            for (int i = 0; i < resIdArray.Length; i++)
            {
                ResourceId id = resIdArray[i];

                GameSystem.ChangeResourceCount(id, appendAmount);

                UISystem.Instance.mainUI.PlayResourceFlyInAnimation(id, coolDownSprites[i].transform.parent, i, 0.5f, new Vector3(2f, 2f, 1f), new Vector3(0.74f, 0.74f, 1f));
            }
        }
    }

    private void CrazyCollectFinish()
    {
        // Waits for the fly-in animations to end before sending the crazy-collect result to the
        // server.
        UISystem.Instance.mainUI.RegisterResourceFlyFinishCallback(SyncCrazyCollectedResource);
    }

    public void SyncManualCollectedResource()
    {
        bool needSync = false;

        for (int i = 0; i < resCollectCounts.Length; i++)
        {
            // Sends a request only if at least one resource has pending manual collects.
            needSync |= resCollectCounts[i] > 0;
        }

        if (needSync)
        {
            NetworkManager.ResourceCollect(resIdIntArray, resCollectCounts, false, HandleManualResourceCollectFinish);
        }
    }

    public void SyncCrazyCollectedResource()
    {
        for (int i = 0; i < resCollectCounts.Length; i++)
        {
            // The crazy-collect request carries each resource's pending manual tally plus 100.
            // This is the amount shown as gained when the server confirms.
            crazyCollectCounts[i] = resCollectCounts[i] + 100;
        }

        NetworkManager.ResourceCollect(resIdIntArray, crazyCollectCounts, true, HandleCrazyResourceCollectFinish);
    }

    public void UpdateCityAppearance()
    {
        // Loads the art texture for the current level, so cityLevelTextures needs an entry for
        // every level the city can reach.
        ArtResManager.LoadCityLevelTexture(City.CityLevel, cityLevelTextures[City.CityLevel]);

        // Chooses one state per art layer. At level 0, only layer 0 is shown. Otherwise, with 4
        // layers at level 2: layer 1 fades out over 0.5 s and is then hidden, layer 2 and its
        // forest fade in from transparent, and layers 0 and 3 are hidden. The last layer stays
        // shown once the level reaches or passes the layer count. The smoke effect's points are
        // refreshed after each change, or after the fade ends when one runs.
        for (int i = 0; i < cityLevelAppearance.Length; i++)
        {
            if (City.CityLevel == 0)
            {
                cityLevelAppearance[i].SetActive(i == 0);

                SetCityMapObjectVisible(cityMapObjects[i], i == 0);

                //FIX::新手城市的CG变化时要刷新特效
                UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
            }
            else if (i == City.CityLevel - 1 && i != 0 && i != cityLevelAppearance.Length - 1)
            {
                cityLevelAppearance[i].SetActive(true);
                SetCityMapObjectVisible(cityMapObjects[i], false);

                TweenAlphaAddon cityTween = TweenAlphaAddon.Begin(cityLevelAppearance[i], 0.5f, 0);
                EventDelegate.Add(cityTween.onFinished, () =>
                {
                    UITweener.current.gameObject.SetActive(false);

                    UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                });
            }
            else if (i == City.CityLevel)
            {
                cityLevelAppearance[i].SetActive(true);
                cityLevelForest[i].SetActive(true);
                SetCityMapObjectVisible(cityMapObjects[i], true);

                NGUIToolsAddon.SetAlphaRecursively(cityLevelAppearance[i], 0);
                NGUIToolsAddon.SetAlphaRecursively(cityLevelForest[i], 1);

                TweenAlphaAddon cityTween = TweenAlphaAddon.Begin(cityLevelAppearance[i], 0.5f, 1);
                TweenAlphaAddon.Begin(cityLevelForest[i], 0.5f, 1);

                EventDelegate.Add(cityTween.onFinished, () =>
                {
                    UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                });
            }
            else
            {
                if (City.CityLevel >= cityLevelAppearance.Length && i == cityLevelAppearance.Length - 1)
                {
                    cityLevelAppearance[i].SetActive(true);
                    SetCityMapObjectVisible(cityMapObjects[i], true);
                }
                else
                {
                    cityLevelAppearance[i].SetActive(false);
                    SetCityMapObjectVisible(cityMapObjects[i], false);
                }

                UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
            }
        }
    }

    public void SetCityMapObjectVisible(GOLib.Common.Tag tag, bool visible)
    {
        // Toggles the tagged object and each object it lists, which may sit elsewhere in the
        // hierarchy.
        tag.gameObject.SetActive(visible);

        foreach (GameObject childObj in tag.UnityObjectValues)
        {
            childObj.SetActive(visible);
        }
    }

    private void HandleManualResourceCollectFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("HandleManualResourceCollectFinish --------------- with code:{0} data:{1}", code, data));

        // On success the pending tallies are cleared, and each local count is set to the server's
        // total at the same position. On any other code the tallies stay, so the next sync sends
        // them again.
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray newNums = data["newNums"] as JsonArray;
            for (int i = 0; i < resCollectCounts.Length; i++)
            {
                resCollectCounts[i] = 0;

                int newNum = Convert.ToInt32(newNums[i]);
                GameSystem.SetResourceCount(resIdArray[i], newNum);
            }
        }
    }

    private void HandleCrazyResourceCollectFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("HandleCrazyResourceCollectFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            JsonArray newNums = data["newNums"] as JsonArray;
            for (int i = 0; i < resCollectCounts.Length; i++)
            {
                resCollectCounts[i] = 0;

                int newNum = Convert.ToInt32(newNums[i]);
                GameSystem.SetResourceCount(resIdArray[i], newNum);
                // Shows the gain as the amount that was sent in the request, not the difference
                // from the old total.
                UISystem.DisplayResourceChanged(GameSystem.Resources[resIdArray[i]], crazyCollectCounts[i]);
            }
        }
    }

    private void CrazyCollectSliderValueChanged()
    {
        // A full slider swaps the title to its active sprite and starts the pulse; any lower value
        // restores the inactive look.
        if (crazyCollectSlider.value >= 1)
        {
            crazyCollectSliderScale.StartScale();

            crazyCollectTitleActiveSprite.gameObject.SetActive(true);
            crazyCollectTitleDisactiveSprite.gameObject.SetActive(false);
        }
        else
        {
            crazyCollectSliderScale.StopScale();

            crazyCollectTitleActiveSprite.gameObject.SetActive(false);
            crazyCollectTitleDisactiveSprite.gameObject.SetActive(true);
        }
    }
}
