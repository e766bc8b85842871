/*
 * Displays one army in the siege army list: who sent it, its fight force, its arrival countdown or
 * battle order, and a red or blue backing for the attacking or defending side. Three setters fill
 * the row. SetRecallInfoContent shows a troop by its first hero. SetSendInfoContent shows a
 * marching army and picks its action buttons from the siege state, ownership and relationship.
 * SetMyArmyInfoContent shows a selectable variant with no action buttons. Update calls
 * CheckArrived each frame to count down to arriveTimeStamp, then switches the label to the battle
 * order. Button handlers play a click sound, then raise the row's events or call the siege UI
 * directly.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;


public class AttackCityArmyItem : MonoBehaviour
{

    public HeadIconForScaleItem playerIconItem;
    public UILabel playerNameLabel;
    public UILabel fightForceLabel;
    public UILabel arriveTimeLabel;
    public GameObject buttonSpeedUp;
    public GameObject buttonAdjustPos;
    public GameObject buttonAttackHim;
    public UIButtonState selectButton;
    public GameObject blueBG;
    public GameObject redBG;
    public GameObject outlineSprite;
    public GameObject sendInfo;
    public GameObject recallInfo;
    public UILabel leaderNameLabel;
    public UILabel recallFightForceLabel;
    public UIButtonStateEx buttonState;
    public Transform playerNameTransform, fightForceTransform;
    public UISprite fightForceBackgroundSprite;

    public Action<AttackCityArmyItem> Event_AdjustPosOnClick;
    public Action<AttackCityArmyItem> Event_HeadIconOnClick;
    public Action<AttackCityArmyItem> Event_SpeedUpButtonOnClick;

    private bool isSendArmy = false;
    public bool IsSendArmy
    {
        get { return isSendArmy; }
        set { isSendArmy = value; }
    }

    private int order;
    public int Order
    {
        get { return order; }
    }

    private int serverId;
    public int ServerId
    {
        get { return serverId; }
    }

    private int peerUid;
    public int PeerUid
    {
        get { return peerUid; }
    }

    private int troopId;
    public int TroopId
    {
        get { return troopId; }
    }

    private string mPlayerName;
    public string PlayerName
    {
        get { return mPlayerName; }
    }

    private int mIconId;
    public int IconId
    {
        get { return mIconId; }
    }

    /// <summary>
    /// Compared in CheckArrived and ExpectArriveTime against GetCurrentServerTime() * 1000, so it
    /// is kept in that unit.
    /// </summary>
    private long arriveTimeStamp;
    public long ArriveTimeStamp
    {
        get { return arriveTimeStamp; }
    }

    private string familyName;
    public string FamilyName
    {
        get { return familyName; }
    }

    private int fightForce;
    public int FightForce
    {
        get { return fightForce; }
    }

    /// <summary>
    /// Once true it stays true until a setter resets it; from then on CheckArrived skips its work
    /// and the label keeps showing the battle order.
    /// </summary>
    private bool arrived = false;

    private bool mIsAttackArmy;
    public bool IsAttackArmy
    {
        get { return mIsAttackArmy; }
    }

    public void SetRecallInfoContent(int _troopId, int firstHeroId, int _fightForce)
    {
        IsSendArmy = false;
        sendInfo.SetActive(false);
        recallInfo.SetActive(true);
        outlineSprite.SetActive(true);
        redBG.SetActive(false);
        blueBG.SetActive(true);


        troopId = _troopId;
        fightForce = _fightForce;
        // Falls back to a generic soldier label when firstHeroId is 0; otherwise the hero's name
        // is looked up.
        string leaderName = TextManager.GetText("population_soldier");
        if (firstHeroId != 0)
        {
            leaderName = GameSystem.Heros[(HeroId)firstHeroId].NameText;
        }
        leaderNameLabel.text = string.Format("{0}:{1}", TextManager.GetText("leader"), leaderName);
        recallFightForceLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), fightForce);
        // The icon id is the hero id offset by 20000, e.g. hero 15 uses icon 20015; with no hero
        // the id is 20000.
        playerIconItem.HeadIconId = 20000 + firstHeroId;
    }


    public void SetSendInfoContent(int _order, int _serverId, int _peerUid, int _troopId, string playerName, int iconId, int _fightForce, long timeStamp, string _familyName, bool isAttackArmy)
    {
        IsSendArmy = true;
        sendInfo.SetActive(true);
        recallInfo.SetActive(false);
        selectButton.gameObject.SetActive(false);
        playerNameLabel.gameObject.SetActive(true);
        fightForceBackgroundSprite.gameObject.SetActive(true);
        // In this layout the force label moves back to its own anchor, beside the visible player
        // name.
        fightForceLabel.transform.localPosition = fightForceTransform.localPosition;

        order = _order;
        serverId = _serverId;
        peerUid = _peerUid;
        troopId = _troopId;
        fightForce = _fightForce;
        arriveTimeStamp = timeStamp;


        familyName = _familyName;
        playerNameLabel.text = playerName;
        mPlayerName = playerName;
        playerIconItem.HeadIconId = iconId;
        mIconId = iconId;

        // Only a placeholder: CheckArrived below overwrites this label on every branch, because
        // arrived has just been reset.
        arriveTimeLabel.text = timeStamp.ToString();


        fightForceLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), fightForce);
        mIsAttackArmy = isAttackArmy;



        if (isAttackArmy)
        {
            redBG.SetActive(true);
            blueBG.SetActive(false);
        }
        else
        {
            redBG.SetActive(false);
            blueBG.SetActive(true);
        }

        buttonState.Press = false;
        // The outline marks armies sent by the local player.
        outlineSprite.SetActive(peerUid == Player.UID);

        // Resetting arrived makes CheckArrived evaluate the new timestamp; the button choice below
        // depends on its result.
        arrived = false;
        CheckArrived();
        
        buttonAdjustPos.SetActive(false);
        buttonSpeedUp.SetActive(false);
        buttonAttackHim.SetActive(false);
        // Buttons appear only in the DeclareAndSendArmy state. For the player's own army, speed-up
        // shows while it is still marching, and adjust-position shows after arrival only if the
        // chosen city belongs to the player's family. The attack button shows for any army owned
        // by an enemy, whether or not that army is the player's own.
        if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.DeclareAndSendArmy)
        {
            if (peerUid == Player.UID)
            {
                if (arrived)
                {
                    if (Player.Family.OwnCityList.Contains(UISystem.Instance.attackCityUI.ChosenCityNo))
                    {
                        buttonAdjustPos.SetActive(true); 
                    }
                       
                }
                else
                {
                    buttonSpeedUp.SetActive(true); 
                }
                     
            }

            if (Player.CheckRelationship(peerUid) == RelationshipType.enemy)
            {
                buttonAttackHim.SetActive(true);
            }
        }

    }


    /// <summary>
    /// Takes the same data as SetSendInfoContent, but shows the select button instead of the player
    /// name, moves the force label into the name's place, and always hides all three action
    /// buttons.
    /// </summary>
    public void SetMyArmyInfoContent(int _order, int _serverId, int _peerUid, int _troopId, string playerName, int iconId, int _fightForce, long timeStamp, string _familyName, bool isAttackArmy)
    {
        IsSendArmy = true;
        sendInfo.SetActive(true);
        recallInfo.SetActive(false);
        selectButton.gameObject.SetActive(true);
        playerNameLabel.gameObject.SetActive(false);
        fightForceBackgroundSprite.gameObject.SetActive(false);
        fightForceLabel.transform.localPosition = playerNameTransform.localPosition;

        order = _order;
        serverId = _serverId;
        peerUid = _peerUid;
        troopId = _troopId;
        fightForce = _fightForce;
        arriveTimeStamp = timeStamp;


        familyName = _familyName;
        playerNameLabel.text = playerName;
        mPlayerName = playerName;
        playerIconItem.HeadIconId = iconId;
        mIconId = iconId;

        arriveTimeLabel.text = timeStamp.ToString();


        fightForceLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), fightForce);
        mIsAttackArmy = isAttackArmy;

        if (isAttackArmy)
        {
            redBG.SetActive(true);
            blueBG.SetActive(false);
        }
        else
        {
            redBG.SetActive(false);
            blueBG.SetActive(true);
        }

        buttonState.Press = false;
        outlineSprite.SetActive(peerUid == Player.UID);

        arrived = false;
        CheckArrived();

        buttonAdjustPos.SetActive(false);
        buttonSpeedUp.SetActive(false);
        buttonAttackHim.SetActive(false);
    }

    /// <summary>
    /// Outside DeclareAndSendArmy every army counts as arrived. Inside it, e.g. arriveTimeStamp
    /// 1,000,000 at server time 990 leaves 1,000,000 − 990,000 = 10,000 and shows a countdown; at
    /// server time 1000 the gap is 0 and the row switches to its battle order.
    /// </summary>
    public bool CheckArrived()
    {
        if (!arrived)
        {
            if (UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.DeclareAndSendArmy) // not state
            {
                arrived = true;
                arriveTimeLabel.text = string.Format(TextManager.GetText("battle_order"), order);
            }
            else
            {
                long timeLeft = arriveTimeStamp - (long)(GameSystem.GetCurrentServerTime() * 1000);

                if (timeLeft > 0)
                {
                    arriveTimeLabel.text = string.Format(TextManager.GetText("arrive_time"), CommonTools.TimeToFormat2(timeLeft, false, true));
                }
                else
                {
                    arrived = true;
                    arriveTimeLabel.text = string.Format(TextManager.GetText("battle_order"), order);
                }
            }
        }

        return arrived;
    }

    /// <summary>
    /// Previews arrival if speed-up items are used; each item removes prop 1006's Value × 1000.
    /// E.g. 300,000 left with Value 60: 3 items leave 120,000, a countdown; 5 items leave 0, which
    /// reads as immediate arrival. The out parameter shadows the field, so the row's own state is
    /// unchanged.
    /// </summary>
    public string ExpectArriveTime(int useSpeedUpItemCount, out bool arrived)
    {
        PropData propData = DataManager.GetPropData(1006);
        long timeLeft = arriveTimeStamp - (long)(GameSystem.GetCurrentServerTime() * 1000) - propData.Value * useSpeedUpItemCount * 1000;
        if (timeLeft > 0)
        {
            arrived = false;
            return CommonTools.TimeToFormat2(timeLeft, false, true);
        }

        arrived = true;
        return TextManager.GetText("immediately_arrive");
    }

    public void Update()
    {
        // Keeps the countdown ticking; once arrived is set, CheckArrived does no further work.
        if (gameObject.activeSelf)
        {
            CheckArrived();
        }
    }

    public void SetAdjustPosButtonState(bool press)
    {
        buttonState.Press = press;
    }

    public void AdjustPosOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The press state flips before listeners run, so they see the new value.
        buttonState.Press = !buttonState.Press;
        if (Event_AdjustPosOnClick != null)
        {
            Event_AdjustPosOnClick(this);
        }
    }

    public void HeadIconOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_HeadIconOnClick != null)
        {
            Event_HeadIconOnClick(this);
        }
    }

    public void SpeedUpButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_SpeedUpButtonOnClick != null)
        {
            Event_SpeedUpButtonOnClick(this);
        }
    }

    public void ButtonAttackHimOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Opens the pre-fight detail only while the player has pre-attack fights left; otherwise a
        // dialog explains why.
        if (Player.HasPreAttackCityFightCount)
        {
            UISystem.Instance.attackCityUI.ShowPreAttackCityDetail(this);
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_pre_fight_count"));
        }
    }
    public void ButtonSelectOnClick()
    {
        SelectAnimation();
        UISystem.Instance.attackCityUI.preAttackCityDetailContent.SetCurrentSelectedItem(this);
    }

    private void SelectAnimation()
    {
        // Snaps to 0.77 scale, then tweens to 0.8 over 0.18 s as a short pop on selection.
        transform.localScale = new Vector3(0.77f, 0.77f, 0.77f);
        TweenScale.Begin(gameObject, 0.18f, new Vector3(0.8f, 0.8f, 0.8f));
    }
}
