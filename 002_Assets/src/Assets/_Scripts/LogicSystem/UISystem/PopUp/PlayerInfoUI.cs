/*
 * A popup that shows either one player's profile or one family's profile, and offers the actions
 * allowed for the way it was opened. EnterMeWithPlayerInfoTypeAndPlayerId or EnterMeWithFamilyId
 * resets the matching info object, shows the page and plays the roller open animation. It also
 * either requests data through NetworkManager or renders local data at once. Server callbacks
 * parse replies into mPlayerInfo or mFamilyInfo, fade the content in once per showing (gated by
 * mCanFadeIn) and rewrite the labels. Action buttons open confirm dialogs whose callbacks send
 * requests and refresh other UIs on success. Closing plays the rollers in reverse and hides the
 * page when they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using System;

public class PlayerInfoUI : BaseUI
{
    /******************** Player Info ********************/
    public HeadIconForScaleItem playerHeadIconItem;
    public UILabel playerNameLabel;
    public UILabel playerFamilyLabel;
    public UILabel locationLabel;
    public UILabel cityNameLabel;
    public UILabel cityLevelLabel;
    public UILabel populationLabel;
    public UILabel subCityCountLabel;
    public UILabel buildingRankLabel;
    public UILabel buildingLabel;
    public UILabel herosRankLabel;
    public UILabel herosLabel;
    public UILabel fightingRankLabel;
    public UILabel fightingLabel;
    public UILabel positionLabel;
    public UILabel vipLabel;
    public UILabel uidLabel;
    /******************** Family Info ********************/
    public FamilyIconContent familyIconContent;
    public UILabel familyNameLabel;
    public UILabel familyDeclarationLabel;
    public UILabel familyOwnerNameLabel;
    public UILabel familyLevelLabel;
    public UILabel familyMemberCountLabel;
    public UILabel familyCityCountLabel;
    public UILabel familyBuildingRankLabel;
    public UILabel familyBuildingLabel;
    public UILabel familyHerosRankLabel;
    public UILabel familyHerosLabel;
    public UILabel familyFightingRankLabel;
    public UILabel familyFightingLabel;
    public UILabel familyIdLabel;
    /************************ Content ***********************/
    public TweenPosition rollerUp;
    public TweenPosition rollerDown;

    public GameObject playerContent;
    public UIPanel playerContentPanel;
    public TweenAlpha playerContentTween;

    public GameObject familyContent;
    public UIPanel familyContentPanel;
    public TweenAlpha familyContentTween;

    public GameObject bootOutButton;
    public GameObject settingButton;
    public GameObject noticeButton;
    public GameObject shareButton;
    public GameObject pkButton;
    public GameObject changeIconButton;
    public GameObject kickFamilyMemberButton;
    public GameObject familyAppointButton;
    public UILabel familyAppointButtonLabel;
    public GameObject vipInfoButton;
    public Transform iconScale;
    public GameObject transferFamilyOwnerButton;//转移领主按钮
    public SettingContent settingContent;
    /// <summary>
    /// Reused for every player shown; each entry point and each successful reply calls Reset before
    /// filling it, so fields from a previous player do not leak into the next one.
    /// </summary>
    private PlayerInfo mPlayerInfo = new PlayerInfo();
    private FamilyInfo mFamilyInfo = new FamilyInfo();
    /************** 领地详情 **************/
    private Vassal currentVassal;
    /// <summary>
    /// Head icon id requested by ChangeMyIcon, held until the server confirms so it is only
    /// committed on CODE_OK.
    /// </summary>
    private int myHeadIconId;
    /// <summary>
    /// Baseline icon scale captured in Awake; HeadIconScale multiplies against it rather than
    /// against the current scale.
    /// </summary>
    private float scale;
    /************** 队伍详情 **************/
    private PKType fromWhere;
    /// <summary>
    /// Allows one content fade per showing: SetPageVisible sets it true on both show and hide, and
    /// FadeInContentPanel clears it after playing.
    /// </summary>
    private bool mCanFadeIn = true;
    /// <summary>
    /// Selects which content tween FadeInContentPanel plays: true for the player panel, false for
    /// the family panel.
    /// </summary>
    private bool mShowPlayerInfo = true;
    /// <summary>
    /// The setter scales from the Awake baseline, e.g. baseline 0.8 and value 1.5 give 1.2 on x and
    /// y with z fixed at 1. The getter returns the current x, which already includes any earlier
    /// multiplier.
    /// </summary>
    public float HeadIconScale
    {
        get
        {
            return iconScale.localScale.x;
        }
        set
        {
            float forceScale = scale * value;
            iconScale.localScale = new Vector3(forceScale, forceScale, 1);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Registers this instance on UISystem so other UIs can reach it, starts hidden, and snaps
        // the rollers to their closed start positions.
        UISystem.Instance.playerInfoUI = this;
        this.pageGameObject.SetActive(false);
        ScrollAnimationInit();
    }

    void Awake()
    {
        // Unity runs Awake before Start, so the baseline is read before anything here changes
        // iconScale.
        scale = iconScale.localScale.x;
    }

    public void Init()
    {
        // Handlers are attached with += and are not removed in this class, so each call to Init
        // adds another subscription.
        Player.Instance.Event_FamilyDismissed += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyQuited += PlayerFamilyDismissedOrQuited;
        // Both content panels start invisible; they only appear through the fade tweens.
        playerContentPanel.alpha = 0;
        familyContentPanel.alpha = 0;

        // When the base UI raises Event_QuitQueue, the settings subpage is hidden too so it does
        // not stay open on its own.
        Event_QuitQueue += (a) =>
        {
            settingContent.SetPageVisible(false);
        };
    }

    /// <summary>
    /// Showing plays the page sound and re-arms the fade. Hiding closes the settings subpage,
    /// re-arms the fade and snaps the rollers back, so the next opening animates from the closed
    /// state.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int        changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_1);
            mCanFadeIn = true;
        }
        else
        {
            settingContent.SetPageVisible(false);
            mCanFadeIn = true;
            ResetScrollOpenAnimationToStart();
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The page is not hidden here; ScrollCloseAnimation hides it when the upper roller
        // finishes reversing.
        ScrollCloseAnimation();
    }

    public void ButtonBootOutOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Asks for confirmation first; BootOutCityCallback receives the yes/no answer.
        UISystem.ShowDialog(LocalizationTool.GetText("boot_out_confirm"), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, BootOutCityCallback);
    }

    /// <summary>
    /// On yes, the request is sent only when a vassal was supplied. The popup closes either way,
    /// without waiting for the server reply.
    /// </summary>
    private void BootOutCityCallback(bool flag)
    {
        if (flag)
        {
            if (currentVassal != null)
            {
                NetworkManager.BootOutSubCity(mPlayerInfo.playerId, currentVassal.tBid, BootOutSubCityCallback);
            }
            ButtonCloseOnClick();
        }
    }

    public void ButtonSettingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Opens the settings subpage over this popup; hiding the popup or Event_QuitQueue closes
        // it again.
        settingContent.SetPageVisible(true);
    }

    public void ButtonNoticeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.noticeUI.Show(true, false);
    }
    public void ButtonChangeHeadIconOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        UISystem.Instance.headIconChoosingUI.EnterMeFromHeadIconChoosing();
    }

    /// <summary>
    /// A PK is started only when CheckHasArmy returns true. It first fetches the target's
    /// formation, and ViewFormationCallback continues the flow.
    /// </summary>
    public void ButtonPKOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // 开战
        if(GameSystem.Instance.CheckHasArmy())
        {
            NetworkManager.ViewFormation(mPlayerInfo.playerId, ViewFormationCallback);
        }
    }

    public void ButtonKickFamilyMemberOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The kick request is sent only if the user confirms the dialog.
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_kick_family_member"), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, (result) =>
        {
            if (result)
            {
                NetworkManager.KickMember(mPlayerInfo.playerId, KickMemberFinish);
            }
        });
    }

    /// <summary>
    /// On CODE_OK it shows a success dialog and, if the family UI is active, re-shows it to reload
    /// the roster. Any other code is only logged.
    /// </summary>
    public void KickMemberFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("KickMemberFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("kick_family_member_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            // 如果家族界面还开着，刷新家族界面
            if(UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
                UISystem.Instance.familyUI.SetPageVisible(true);
        }
    }

    /// <summary>
    /// Toggles the target between Member and ViceOwner based on the cached role; for any other role
    /// nothing is sent after confirming.
    /// </summary>
    public void ButtonFamilyAppointOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_family_appoint"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, (result) =>
        {
            if (result)
            {
                if (mPlayerInfo.familyRole == FamilyRole.Member)
                {
                    // 任命为副族长
                    NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.ViceOwner, FamilyAppointFinish);
                }
                else if (mPlayerInfo.familyRole == FamilyRole.ViceOwner)
                {
                    // 任命为家族成员
                    NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.Member, FamilyAppointFinish);
                }
            }
        });
    }

    public void ButtonFamilyTransferFamilyOwnerOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_transfer_family_owner"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, (result) =>
        {
            if (result)
            {
                // Ownership transfer reuses the appoint request with the Owner role and has its
                // own completion handler.
                NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.Owner, FamilyTransferFamilyOwnerFinish);
            }
        });
    }

    /// <summary>
    /// On success the cached role and the button label flip to offer the opposite action, e.g. a
    /// Member becomes ViceOwner and the label becomes appoint_family_member. The popup then closes.
    /// Non-OK codes are only logged.
    /// </summary>
    private void FamilyAppointFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyAppointFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_appoint_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
            // 如果家族界面还开着，刷新家族界面
            if(UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
                UISystem.Instance.familyUI.SetPageVisible(true);

            if (mPlayerInfo.familyRole == FamilyRole.ViceOwner)
            {
                mPlayerInfo.familyRole = FamilyRole.Member;
                familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_vice_owner");
            }
            else if(mPlayerInfo.familyRole == FamilyRole.Member)
            {
                mPlayerInfo.familyRole = FamilyRole.ViceOwner;
                familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_member");
            }
            ButtonCloseOnClick();
        }
    }

    /// <summary>
    /// On success the target is marked Owner and, when the local player has a family, the local
    /// player is demoted to Member. Unlike appointing, this does not close the popup.
    /// </summary>
    private void FamilyTransferFamilyOwnerFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyTransferFamilyOwnerFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_transfer_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
            mPlayerInfo.familyRole = FamilyRole.Owner;
            if (Player.Family != null)
            {
                Player.FamilyRole = FamilyRole.Member;
            }
            // 如果家族界面还开着，刷新家族界面
            if(UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
                UISystem.Instance.familyUI.SetPageVisible(true);
        }
    }

    /************** 战斗 **************/
    public void ViewFormationCallback(JsonObject data)
    {
        // On CODE_OK it marks the pending battle as PK, records where it came from and loads the
        // opponent's heroes and armies into the battle UI. It then hides this popup, the source
        // list and the city UI, and prepares the field with both players' ids, icons and names.
        var code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ViewFormationCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.Instance.preBattleUI.BattleType = BattleType.PK;
            UISystem.Instance.preBattleUI.PkType = fromWhere;
            var heros = data["heros"] as JsonArray;
            var armys = data["armys"] as JsonArray;
            UISystem.Instance.battleUI.AddHeroAndArmyDatas(false, heros, armys);

			SetPageVisible(false);
            // PkType was just set from fromWhere: FromGame hides the ranking UI, and any other
            // origin hides the family UI.
            if (UISystem.Instance.preBattleUI.PkType == PKType.FromGame)
            {
                UISystem.Instance.rankingUI.SetPageVisible(false);
            }
            else
            {
                UISystem.Instance.familyUI.SetPageVisible(false);
            }
            UISystem.Instance.cityUI.SetPageVisible(false);
            UISystem.Instance.battleUI.BattleFieldPrepare(mPlayerInfo.playerId, Player.HeadIconId, mPlayerInfo.playerIconId, Player.PlayerName, mPlayerInfo.playerName);

        }
    }

    /************************ Modify Content **********************/
    public void EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType type, int playerId, PKType from, Vassal pVassal = null)
    {
        // Switches to the player layout, and both panels stay at alpha 0 until a fade runs, so
        // stale labels are never shown while a reply is pending.
        familyContentPanel.alpha = 0;
        playerContent.gameObject.SetActive(true);
        familyContent.gameObject.SetActive(false);
        mShowPlayerInfo = true;
        // Showing the page here re-arms mCanFadeIn before any reply can arrive.
        SetPageVisible(true);
        currentVassal = pVassal;
        fromWhere = from;
        playerContentPanel.alpha = 0;
        mPlayerInfo.Reset();
        // A player id of 0 is treated as an NPC. The profile is built locally from the vassal and
        // rendered immediately, with no request. If pVassal is also null, name and level keep
        // their Reset values.
        if (playerId != 0)
        {
            NetworkManager.GetPlayerInfo(playerId, GetPlayerInfoCallback);
        }
        else
        {
            mPlayerInfo.isNPC = true;
            if (pVassal != null)
            {
                mPlayerInfo.playerName = pVassal.playerName;
                mPlayerInfo.cityLevel = pVassal.currrentLevel;
            }
            FadeInContentPanel();
            UpdateAllPlayerInfo();
        }
        // The open animation runs right away, in parallel with any pending request.
        ScrollOpenAnimation();

        // Every action button and optional label is hidden first, and the switch below re-enables
        // only those allowed for this opening type.
        bootOutButton.SetActive(false);
        settingButton.SetActive(false);
        noticeButton.SetActive(false);
        shareButton.SetActive(false);
        pkButton.SetActive(false);
        vipInfoButton.SetActive(false);
        changeIconButton.SetActive(false);
        kickFamilyMemberButton.SetActive(false);
        familyAppointButton.SetActive(false);
        transferFamilyOwnerButton.SetActive(false);
        uidLabel.gameObject.SetActive(false);
        playerFamilyLabel.gameObject.SetActive(false);

        switch (type)
        {
            // Own profile: VIP, settings, icon change and UID are shown. A positive
            // Constant.ENABLE_WX_SHARE shows the share button, otherwise the notice button.
            case PlayerInfoType.mine:
                vipInfoButton.SetActive(true);
                settingButton.SetActive(true);
                if (Constant.ENABLE_WX_SHARE > 0)
                    shareButton.SetActive(true);
                else
                    noticeButton.SetActive(true);
                kickFamilyMemberButton.SetActive(false);
                changeIconButton.SetActive(true);
                uidLabel.gameObject.SetActive(true);
                uidLabel.text = "UID: " + Player.UID;
                break;
            // A sub-city profile shows the family label and the boot-out action that uses
            // currentVassal.
            case PlayerInfoType.subCity:
                kickFamilyMemberButton.SetActive(false);
                playerFamilyLabel.gameObject.SetActive(true);
                bootOutButton.SetActive(true);
                break;
            case PlayerInfoType.rankInfo:
            case PlayerInfoType.familyEnemy:
                playerFamilyLabel.gameObject.SetActive(true);
                break;
            // Family management appears only if the local player has a family, that family
            // contains the target and the popup was opened from the family UI. Kick depends on the
            // kickMember permission, and appoint on the appoint permission and the target's role.
            case PlayerInfoType.family:
                if (Player.FamilyId > 0 && Player.Family != null && Player.Family.ContainsPlayer(playerId) && from == PKType.FromFamily)
                {
                    if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.kickMember))
                    {
                        kickFamilyMemberButton.SetActive(true);
                    }
                    else
                    {
                        kickFamilyMemberButton.SetActive(false);
                    }
                    if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.appoint))
                    {
                        if (Player.Family != null)
                        {
                            // Looks up the target in the cached roster by uid, so the appoint
                            // label reflects the target's current role.
                            FamilyMember temp = Player.Family.MemberList.Find((a) =>
                                {
                                    return a.uid == playerId;
                                });
                            if (temp != null)
                            {
                                if (temp.role == FamilyRole.Member)
                                {
                                    familyAppointButton.SetActive(true);
                                    familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_vice_owner");
                                }
                                else if (temp.role == FamilyRole.ViceOwner)
                                {
                                    familyAppointButton.SetActive(true);
                                    familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_member");
                                }
                                else
                                {
                                    familyAppointButton.SetActive(false);
                                }
                                // Transfer is shown for any member found in the roster while the
                                // viewer holds the appoint permission, whatever the target's role.
                                transferFamilyOwnerButton.SetActive(true);

                            }
                            else
                            {
                                familyAppointButton.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        familyAppointButton.SetActive(false);
                    }
                }
                else
                {
                    kickFamilyMemberButton.SetActive(false);
                    familyAppointButton.SetActive(false);
                }
                // The PK button is enabled for every family-type opening, even when the membership
                // checks above fail.
                pkButton.SetActive(true);
                break;
            // An upper-city profile keeps every action hidden.
            case PlayerInfoType.upperCity:
                break;
        }
    }

    /// <summary>
    /// Mirror of the player entry for a family. A family id of 0 renders the reset data immediately
    /// instead of requesting it.
    /// </summary>
    public void EnterMeWithFamilyId(int familyId)
    {
        playerContentPanel.alpha = 0;
        playerContent.gameObject.SetActive(false);
        familyContent.gameObject.SetActive(true);
        mShowPlayerInfo = false;
        SetPageVisible(true);
        familyContentPanel.alpha = 0;
        mFamilyInfo.Reset();
        if (familyId != 0)
        {
            NetworkManager.GetRankingFamilyInfo(familyId, GetRankingFamilyInfoCallback);
        }
        else
        {
            UpdateAllFamilyInfo();
        }
        ScrollOpenAnimation();
    }

    /************************ Player Family **********************/
    public void PlayerFamilyDismissedOrQuited()
    {
        // Keeps the kick action from staying visible once the local player's family is dismissed
        // or left.
        kickFamilyMemberButton.SetActive(false);
    }

    /************************ Scroll Open Animation **********************/
    private void ScrollOpenAnimation()
    {
        // Snaps to the start first so the 0.4 s ease-out always plays the full distance, even if a
        // previous tween was mid-way.
        ResetScrollOpenAnimationToStart();
        rollerUp.method = UITweener.Method.EaseOut;
        rollerDown.method = UITweener.Method.EaseOut;
        rollerUp.duration = 0.4f;
        rollerDown.duration = 0.4f;
        rollerUp.PlayForward();
        rollerDown.PlayForward();
    }

    private void ResetScrollOpenAnimationToStart()
    {
        // Playing forward before ResetToBeginning sets the tweens' direction, so the reset lands
        // on the forward start. The positions are then forced to from so the rollers are closed on
        // this frame.
        rollerUp.PlayForward();
        rollerDown.PlayForward();
        rollerUp.ResetToBeginning();
        rollerDown.ResetToBeginning();
        rollerUp.transform.localPosition = rollerUp.from;
        rollerDown.transform.localPosition = rollerDown.from;
        // The content is hidden together with the rollers, and the family panel is invalidated so
        // its alpha change takes effect at once.
        playerContentPanel.alpha = 0;
        familyContentPanel.alpha = 0;
        familyContentPanel.Invalidate(true);

    }

    /// <summary>
    /// Waits one frame, then makes both content panels fully opaque and invalidates them so the
    /// change is redrawn.
    /// </summary>
    IEnumerator RefreshContentPanelDelay()
    {
        yield return 0;
        playerContent.GetComponent<UIPanel>().alpha = 1.0f;
        playerContent.GetComponent<UIPanel>().Invalidate(true);
        familyContent.GetComponent<UIPanel>().alpha = 1.0f;
        familyContent.GetComponent<UIPanel>().Invalidate(true);
    }

    /// <summary>
    /// Closing is shorter and linear: 0.2 s in reverse. Finish handlers on the upper roller are
    /// cleared, then OnScrollAnimationFinish is added as a one-shot, so the page is hidden once
    /// when that roller reaches its start.
    /// </summary>
    private void ScrollCloseAnimation()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_2);
        rollerUp.duration = 0.2f;
        rollerDown.duration = 0.2f;
        rollerUp.method = UITweener.Method.Linear;
        rollerDown.method = UITweener.Method.Linear;
        rollerUp.PlayReverse();
        rollerDown.PlayReverse();
        rollerUp.onFinished.Clear();
        EventDelegate.Add(rollerUp.onFinished, OnScrollAnimationFinish, true);
    }

    private void OnScrollAnimationFinish()
    {
        SetPageVisible(false);
    }

    private void ScrollAnimationInit()
    {
        ResetScrollOpenAnimationToStart();
    }

    private void FadeInContentPanel()
    {
        // A second reply in the same showing only rewrites labels and does not restart the fade.
        if (!mCanFadeIn)
        {
            return;
        }
        playerContentPanel.alpha = 0;
        familyContentPanel.alpha = 0;
        // Only the panel for the current mode is faded in; the other stays at alpha 0.
        if (mShowPlayerInfo)
        {
            playerContentTween.ResetToBeginning();
            playerContentTween.PlayForward();
        }
        else
        {
            familyContentTween.ResetToBeginning();
            familyContentTween.PlayForward();
        }
        mCanFadeIn = false;
    }

    /************************ Update Player Info **********************/
    private void UpdatePlayerCityInfo()
    {
        // Location, population and sub-city count need a real player with a city area. The
        // location text joins the localized state of that NPC city with its localized name;
        // otherwise the fields show ???.
        if (mPlayerInfo.cityAreaId != 0 && !mPlayerInfo.isNPC)
        {
            SLGSanGuo.DataClass.NPCCityData npcCityData = DataManager.GetNPCCityData(mPlayerInfo.cityAreaId);
            locationLabel.text = LocalizationTool.GetText(string.Format("state_{0}", npcCityData.State)) + LocalizationTool.GetText(string.Format("npc_city_name_{0}", mPlayerInfo.cityAreaId));
            populationLabel.text = mPlayerInfo.population.ToString();
            subCityCountLabel.text = mPlayerInfo.subCityCount.ToString();
        }
        else
        {
            locationLabel.text = "???";
            populationLabel.text = "???";
            subCityCountLabel.text = "???";
        }
        // The city name is the player name followed by the localized class text for the city
        // level, e.g. level 3 uses city_details_level_class_3.
        cityNameLabel.text = mPlayerInfo.playerName + LocalizationTool.GetText("city_details_level_class_" + mPlayerInfo.cityLevel.ToString());
        cityLevelLabel.text = LocalizationTool.GetText("city_level_name_" + mPlayerInfo.cityLevel.ToString());
    }

    private void UpdatePlayerRankInfo()
    {
        // NPCs show ??? for everything. For players, a rank of 0 or less shows ??? but the
        // matching value is still printed.
        if (!mPlayerInfo.isNPC)
        {
            if (mPlayerInfo.buildingRank > 0)
                buildingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.buildingRank);
            else
                buildingRankLabel.text = "???";
            
            buildingLabel.text = mPlayerInfo.buildingValue.ToString();
            if (mPlayerInfo.herosRank > 0)
                herosRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.herosRank);
            else
                herosRankLabel.text = "???";
            
            herosLabel.text = mPlayerInfo.herosValue.ToString();
            
            if (mPlayerInfo.fightingRank > 0)
                fightingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.fightingRank);
            else
                fightingRankLabel.text = "???";
            
            fightingLabel.text = mPlayerInfo.fightingValue.ToString();
        }
        else
        {
            buildingRankLabel.text = "???";
            buildingLabel.text = "???";
            herosRankLabel.text = "???";
            herosLabel.text = "???";
            fightingRankLabel.text = "???";
            fightingLabel.text = "???";
        }
    }
    
    private void UpdatePlayerHeadIcon()
    {
        playerHeadIconItem.HeadIconId = mPlayerInfo.playerIconId;
    }
    
    private void UpdatePlayerName()
    {
        playerNameLabel.text = mPlayerInfo.playerName;
    }
    
    private void UpdatePlayerFamily()
    {
        // A family id of 0 or less puts the localized null text into the player_family_ format
        // instead of a family name.
        if (mPlayerInfo.playerFamilyId <= 0)
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), LocalizationTool.GetText("null"));
        }
        else
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), mPlayerInfo.playerFamilyName);
        }
    }
    
    private void UpdatePlayerPosition()
    {
        // The position title is keyed by city level, not by a separate field.
        positionLabel.text = LocalizationTool.GetText("position_rank_" + mPlayerInfo.cityLevel.ToString());
    }
    
    private void UpdatePlayerVip()
    {
        // Any VIP level above 0 uses bright red (255, 30, 30); level 0 uses a darker red with red
        // at 187/255, about 0.73.
        vipLabel.text = LocalizationTool.GetText("vip_rank_" + mPlayerInfo.vip.ToString());
        if (mPlayerInfo.vip > 0)
        {
            vipLabel.color = new Color32(255, 30, 30, 255);
        }
        else
        {
            vipLabel.color = new Color(187.0f/255, 0, 0);
        }
    }

    /************************ Update Family Info **********************/
    private void UpdateFamilyName()
    {
        familyNameLabel.text = mFamilyInfo.familyName;
    }
    
    private void UpdateFamilyDeclaration()
    {
        familyDeclarationLabel.text = mFamilyInfo.familyDeclaration;
    }
    
    private void UpdateFamilyBaseInfo()
    {
        familyOwnerNameLabel.text = mFamilyInfo.familyOwner;
        familyLevelLabel.text = mFamilyInfo.familyLevel.ToString();
        // Shown as current/maximum, e.g. 12 members of 30 gives 12/30.
        familyMemberCountLabel.text = string.Format("{0}/{1}", mFamilyInfo.familyMemberCount, mFamilyInfo.familyMemberMaxCount);
        
        familyCityCountLabel.text = mFamilyInfo.cityCount.ToString();
        
    }
    
    private void UpdateFamilyRankingInfo()
    {
        // Same rule as the player ranks: a rank of 0 or less shows ??? while the value is still
        // printed.
        if (mFamilyInfo.buildingRank > 0)
            familyBuildingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.buildingRank);
        else
            familyBuildingRankLabel.text = "???";
        familyBuildingLabel.text = mFamilyInfo.buildingValue.ToString();
        
        if (mFamilyInfo.herosRank > 0)
            familyHerosRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.herosRank);
        else
            familyHerosRankLabel.text = "???";
        familyHerosLabel.text = mFamilyInfo.herosValue.ToString();
        
        if (mFamilyInfo.fightingRank > 0)
            familyFightingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.fightingRank);
        else
            familyFightingRankLabel.text = "???";
        familyFightingLabel.text = mFamilyInfo.fightingValue.ToString();
    }
    
    private void UpdateFamilyIcon()
    {
        // The icon is rebuilt from the id, outline id and icon string parsed from the family
        // reply.
        familyIconContent.Reset(mFamilyInfo.familyIconId, mFamilyInfo.familyIconOutlineId, mFamilyInfo.familyIconString);
    }

    private void UpdateFamilyId()
    {
        familyIdLabel.text = string.Format(LocalizationTool.GetText("family_id_"), mFamilyInfo.familyId);
    }

    /************************ Ui Related ************************/

    public void UpdateAllPlayerInfo()
    {
        // Each helper writes its own set of labels, so the order of these calls does not change
        // the result.
        UpdatePlayerCityInfo();
        UpdatePlayerRankInfo();
        UpdatePlayerHeadIcon();
        UpdatePlayerName();
        UpdatePlayerPosition();
        UpdatePlayerVip();
        UpdatePlayerFamily();
    }
    
    public void UpdateAllFamilyInfo()
    {
        UpdateFamilyName();
        UpdateFamilyDeclaration();
        UpdateFamilyBaseInfo();
        UpdateFamilyRankingInfo();
        UpdateFamilyIcon();
        UpdateFamilyId();
    }
    

    /************************ Data Related ************************/
    public void GetPlayerInfoCallback(JsonObject data)
    {
        // On a non-OK code the reply is only logged; the panel stays at alpha 0 and the popup
        // stays open.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetPlayerInfoCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // Reset before Parse so fields missing from this reply do not keep values from an
            // earlier player.
            mPlayerInfo.Reset();
            mPlayerInfo.Parse(data);
            FadeInContentPanel();
            UpdateAllPlayerInfo();
        }
    }
    
    /************************ Data Related ************************/
    public void GetRankingFamilyInfoCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetRankingFamilyInfoCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            mFamilyInfo.Reset();
            // Family details come from info, and the owner's nickname from the separate leader
            // object.
            JsonObject info = data["info"] as JsonObject;
            JsonObject leader = data["leader"] as JsonObject;
            mFamilyInfo.familyId = Convert.ToInt32(info["teamid"]);
            mFamilyInfo.familyIconId =  Convert.ToInt32(info["icon"]);
            mFamilyInfo.familyIconOutlineId = Convert.ToInt32(info["outline"]);
            mFamilyInfo.familyIconString = Convert.ToString(info["iconStr"]);
            mFamilyInfo.familyName = Convert.ToString(info["name"]);
            mFamilyInfo.familyDeclaration = Convert.ToString(info["slogan"]);
            mFamilyInfo.familyOwner = Convert.ToString(leader["nick"]);
            mFamilyInfo.familyLevel = Convert.ToInt32(info["lv"]);
            mFamilyInfo.familyMemberCount = Convert.ToInt32(info["userNum"]);
            mFamilyInfo.familyMemberMaxCount = Convert.ToInt32(info["maxNum"]);
            // cityCount is optional in the reply; when it is absent, the value left by Reset is
            // kept.
            if (info.ContainsKey("cityCount"))
            {
                mFamilyInfo.cityCount = Convert.ToInt32(info["cityCount"]);
            }
            JsonArray rank = data["rank"] as JsonArray;
            // Each rank entry is routed by rtype: 4 fills fighting, 5 building and 6 heroes, with
            // the rank in rnow and the value in rval. Other types are ignored, and categories
            // missing from the list keep their Reset values.
            for (int i = 0; i < rank.Count; i++)
            {
                var jsonObj = rank[i] as JsonObject;
                var rtype = Convert.ToInt32(jsonObj["rtype"]);
                switch (rtype)
                {
                    case 4:
                        mFamilyInfo.fightingRank = Convert.ToInt32(jsonObj["rnow"]);
                        mFamilyInfo.fightingValue = Convert.ToInt32(jsonObj["rval"]);
                        break;
                    case 5:
                        mFamilyInfo.buildingRank = Convert.ToInt32(jsonObj["rnow"]);
                        mFamilyInfo.buildingValue = Convert.ToInt32(jsonObj["rval"]);
                        break;
                    case 6:
                        mFamilyInfo.herosRank = Convert.ToInt32(jsonObj["rnow"]);
                        mFamilyInfo.herosValue = Convert.ToInt32(jsonObj["rval"]);
                        break;
                }
            }
            // The fade runs before the labels are filled, in the same frame, so the panel never
            // shows old text.
            FadeInContentPanel();
            UpdateAllFamilyInfo();
        }
    }
    
    public void BootOutSubCityCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BootOutSubCityCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // On success the vassals UI is asked to remove currentVassal, the same vassal this
            // popup was opened with.
            UISystem.Instance.vassalsUI.BootOutVassal(currentVassal);
        }
    }

    public void ChangeMyIcon(int headIconId)
    {
        // The icon is changed only while the popup shows the local player's own profile; otherwise
        // the call does nothing.
        if (mPlayerInfo.playerId == Player.UID)
        {
            myHeadIconId = headIconId;
            NetworkManager.ChangeMyHeadIcon(headIconId, ChangeMyHeadIconCallback);    
        }
    }

    private void ChangeMyHeadIconCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeMyHeadIconCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The new id is committed to both the shown profile and the global player only after
            // CODE_OK, then the chooser page is closed.
            mPlayerInfo.playerIconId = myHeadIconId;
            Player.HeadIconId = myHeadIconId;
            UpdatePlayerHeadIcon();
            UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
        }
    }

    // Vip Info Button
    public void VipInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // This popup is hidden before the VIP page is shown.
        SetPageVisible(false);
        UISystem.Instance.vipUI.SetPageVisible(true);
    }

    public void ShareWebOnClick()
    {
        Debug.LogWarning(">>> ShareWebOnClick");
        // If either platform reports the app as installed, both the Android and the iOS share
        // calls are made with the localized URL, title and description. Otherwise a notice dialog
        // is shown.
        if (AndroidInterfaces.CallIsWXInstalled() || iOSInterfaces.CallIsWXInstalled())
        {
            AndroidInterfaces.CallShareWebpageToWX(LocalizationTool.GetText("share_web_url"), LocalizationTool.GetText("share_web_title"), LocalizationTool.GetText("share_web_description"));
            iOSInterfaces.CallShareWebpageToWX(LocalizationTool.GetText("share_web_url"), LocalizationTool.GetText("share_web_title"), LocalizationTool.GetText("share_web_description"));
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("wx_not_installed"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
    }

}
