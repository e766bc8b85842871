/*
 * Shows one round of a city siege as a list row: attacker and defender names, plus win and fail
 * markers for each side that stay hidden until the round's data allows the result to be shown.
 * AttackCityProgressData carries the round's values. SetInfo or Reset load that data into the row,
 * and ShowResult decides which markers are lit. Clicking the row notifies a listener and then
 * requests the round's battle log by pkLogId. PvpReplayFinish handles the reply: it hides the
 * siege, world map and city pages, decides whether the local player watches as attacker, and hands
 * the reply to the pre-battle UI to play the replay.
 */
using System;
using SimpleJson;
using UnityEngine;
//攻城进度相关数值
public class AttackCityProgressData
{
    public int roundId = 0;//第几轮
    public int pkLogId;//replyserverlog id
    public string attackerName;//攻方名字
    public string defencerName;//被攻方名字
    
    public int atkDeadCount = 0;
    public int defDeadCount = 0;
    public int atkPower = 0;
    public int defPower = 0;

    public bool atkIsWin = false;//攻方胜利

    /// <summary>
    /// ShowResult checks this first; while it is false all four markers stay off, even if atkIsWin
    /// is already set.
    /// </summary>
    public bool needShowResult = false;//当确保战斗发生已经结束，才显示胜负
}

public class AttackCityProgressItem : MonoBehaviour
{
    public UILabel attackerNameLabel;
    public UILabel defencerNameLabel;
    public GameObject attackWin;
    public GameObject attackFail;
    public GameObject defenceWin;
    public GameObject defenceFail;
    public UISprite[] dynamicSprites;

    //View Pk Log, 查看大神们是怎么打架的
    public Action<AttackCityProgressItem> Event_OnClick;

    private int roundId;
    public int RoundId
    {
        get { return roundId; }
        set { roundId = value; }
    }

    bool atkIsWin = false;
    /// <summary>
    /// ShowResult reads needShowResult from this and OnClick reads pkLogId, both without a null
    /// check, so SetInfo or Reset must have run first.
    /// </summary>
    AttackCityProgressData progressData;

    public void Awake()
    {
        attackWin.SetActive(false);
        attackFail.SetActive(false);
        defenceWin.SetActive(false);
        defenceFail.SetActive(false);
    }

    public void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.AttackCity, this.gameObject, dynamicSprites, null);
    }
    /// <summary>
    /// Unlike Reset, this takes the names and the outcome as separate arguments and clears all four
    /// markers, so the result stays hidden until ShowResult is called.
    /// </summary>
    public void SetInfo(AttackCityProgressData progressData, string attackerName, string defencerName, bool attackerWin)
    {
        this.progressData = progressData;
        attackerNameLabel.text = attackerName;
        defencerNameLabel.text = defencerName;
        this.atkIsWin = attackerWin;

        attackWin.SetActive(false);
        attackFail.SetActive(false);
        defenceWin.SetActive(false);
        defenceFail.SetActive(false);
    }

    public void Reset(AttackCityProgressData pProgressData)
    {
        progressData = pProgressData;
        attackerNameLabel.text = pProgressData.attackerName;
        defencerNameLabel.text = pProgressData.defencerName;
        this.atkIsWin = pProgressData.atkIsWin;
        ShowResult();
    }

    /// <summary>
    /// When the result is shown, exactly two markers light, one per side, and they always disagree:
    /// an attacker win pairs with a defender fail, and an attacker loss with a defender win.
    /// </summary>
    public void ShowResult()
    {
        if (progressData.needShowResult)
        {
            if (atkIsWin)
            {
                attackWin.SetActive(true);
                attackFail.SetActive(false);
                defenceWin.SetActive(false);
                defenceFail.SetActive(true);
            }
            else
            {
                attackWin.SetActive(false);
                attackFail.SetActive(true);
                defenceWin.SetActive(true);
                defenceFail.SetActive(false);
            }
        }
        else
        {
            attackWin.SetActive(false);
            attackFail.SetActive(false);
            defenceWin.SetActive(false);
            defenceFail.SetActive(false);
        }
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }

        // The log request is sent whether or not a listener is attached; PvpReplayFinish receives
        // the server reply.
        NetworkManager.ACViewPklog(progressData.pkLogId, PvpReplayFinish);
    }

    public void PvpReplayFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PvpReplayFinish --------------- with code:{0} data:{1}", code, data));
        // Any other code is only logged, and the current pages stay as they are.
        if (NetworkManager.CODE_OK == code)
        {            
            UISystem.Instance.attackCityUI.SetPageVisible(false);

            UISystem.Instance.worldMapUI.SetPageVisible(false);
            UISystem.Instance.cityUI.SetPageVisible(false);

            UISystem.Instance.attackCityUI.ShowPKLog = true;

            //自己是不是进攻方
            int peerUid = Convert.ToInt32(data["peerUid"]);
            // With no family the viewer counts as the defender. With a family, the viewer is also
            // the defender when the chosen city is one of the family's own cities or when peerUid
            // is the player's own UID; in every other case the viewer is the attacker.
            if(Player.Family == null)
            {
                //城上NPC军队
                BattleManager.iAmAttacker = false;
            }
            else if(Player.Family.OwnCityList.Contains(UISystem.Instance.attackCityUI.ChosenCityNo) || peerUid == Player.UID)
            {
                BattleManager.iAmAttacker = false;
            }
            else
            {
                BattleManager.iAmAttacker = true;
            }
            // The replay goes through the pre-battle UI as an Invade battle, and the battle page
            // opens only after FightCallback has been given the reply.
            UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
            UISystem.Instance.preBattleUI.FightCallback(data);
            UISystem.Instance.battleUI.SetPageVisible(true);
        }
    }
}
