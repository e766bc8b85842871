/*
 * Displays one tournament rival's troops and fighting force. IsWin switches between the win icon
 * and the battle icon with its label. The expected order is to set ArmysArray and HerosArray, call
 * Reset, then AddArmys, then RefreshFightForce. AddArmys builds Soldier objects and fills icon
 * slots, and RefreshFightForce computes the force from those same soldiers. Without Reset,
 * AddArmys appends to the previous list and earlier slots stay visible.
 */
using System;
using System.Collections.Generic;
using GOLib;
using SimpleJson;
using UnityEngine;

public class TournamentPlayerItem : MonoBehaviour
{
    public HeadIconForScaleItem playerIconItem;
    public UILabel playerNameLabel;
    public UILabel fightForceLabel;
    public UISprite[] armyIcon;
    public UILabel[] armyCountLabel;
    public GameObject battleIcon;
    public GameObject battleLabel;
    public GameObject winIcon;

    public System.Action<TournamentPlayerItem> Event_OnClick;

    private int rivalId;
    public int RivalId { get { return rivalId; } set { rivalId = value; } }

    private bool isWin;
    public bool IsWin
    {
        get { return isWin; }
        set
        {
            isWin = value;
            winIcon.SetActive(isWin);
            battleIcon.SetActive(!isWin);
            battleLabel.SetActive(!isWin);
        }
    }

    private int peerUid;
    public int PeerUid
    {
        get { return peerUid; }
        set { peerUid = value; }
    }

    private int fightForce;
    public int FightForce
    {
        get { return fightForce; }
        set { fightForce = value; }
    }

    private JsonArray armysArray;
    public JsonArray ArmysArray
    {
        get { return armysArray; }
        set { armysArray = value; }
    }

    private JsonArray herosArray;
    public JsonArray HerosArray
    {
        get { return herosArray; }
        set { herosArray = value; }
    }

    public void Reset()
    {
        armyList.Clear();

        for (int i = 0; i < armyIcon.Length; i++)
        {
            armyIcon[i].gameObject.SetActive(false);
            armyCountLabel[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Soldiers shown in the slots; RefreshFightForce computes the force from this list only. The 5
    /// is just the starting capacity.
    /// </summary>
    private List<Soldier> armyList = new List<Soldier>(5);
    public void AddArmys()
    {
        int count = 0;

        int popCount = 0;
        // Both ArmysArray and HerosArray must be set before this runs, since both are enumerated.
        foreach (JsonObject armyObj in this.ArmysArray)
        {
            popCount = Convert.ToInt32(armyObj["num"]);

            SoldierId soldierId = (SoldierId)Convert.ToInt32(armyObj["sid"]);
            int trainLevel = Convert.ToInt32(armyObj["trainLv"]);

            Soldier army = new Soldier(soldierId, true);
            army.PopulationCount = popCount;
            army.Level = trainLevel;

            // elv and skills are optional; without them the values the Soldier constructor set are
            // kept.
            if (armyObj.ContainsKey("elv"))
            {
                army.ELevel = Convert.ToInt32(armyObj["elv"]);
            }

            if (armyObj.ContainsKey("skills"))
            {
                army.SetOwnedSkill(Convert.ToString(armyObj["skills"]));
            }

            bool hasHero = false;
            // Only the first hero whose armyid matches this soldier is attached, then the search
            // stops.
            foreach (JsonObject heroObj in this.HerosArray)
            {
                HeroId heroId = (HeroId)Convert.ToInt32(heroObj["heroid"]);
                int heroLevel = Convert.ToInt32(heroObj["herolv"]);
                SoldierId armyId = (SoldierId)Convert.ToInt32(heroObj["armyid"]);

                if (army.Id == armyId)
                {
                    hasHero = true;

                    Hero hero = new Hero(heroId, heroLevel, true);

                    if (heroObj.ContainsKey("sWisdom"))
                    {
                        // Each final stat is base plus the bonus sent; a missing key leaves that
                        // stat as the Hero constructor set it.
                        hero.FinalWisdom = hero.BaseWisdom + Convert.ToInt32(heroObj["sWisdom"]);
                    }

                    if (heroObj.ContainsKey("sLeader"))
                    {
                        hero.FinalLeadership = hero.BaseLeadership + Convert.ToInt32(heroObj["sLeader"]);
                    }

                    if (heroObj.ContainsKey("sForce"))
                    {
                        hero.FinalForce = hero.BaseForce + Convert.ToInt32(heroObj["sForce"]);
                    }

                    if (heroObj.ContainsKey("star"))
                    {
                        hero.ELevel = Convert.ToInt32(heroObj["star"]);
                    }

                    army.InvadeSoldierStorage.AddHero(hero);

                    break;
                }

            }

            // Slots are filled in order of qualifying armies: if the first army has 0 troops and
            // no hero and the second has 12, the second lands in slot 0. armyIcon and
            // armyCountLabel need a slot for every qualifying army.
            if (popCount > 0 || hasHero)
            {
                armyIcon[count].gameObject.SetActive(true);
                armyIcon[count].spriteName = GameSystem.Soldiers[soldierId].SpriteNameText;
                armyCountLabel[count].gameObject.SetActive(true);
                armyCountLabel[count].text = string.Format("{0}", popCount);

                armyList.Add(army);

                count++;
            }
        }
    }

    public void RefreshFightForce()
    {
        FightForce = GameSystem.CalculateArmyFightingForce(armyList, 1);

        fightForceLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), FightForce);
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (Event_OnClick != null)
            Event_OnClick(this);
    }
}
