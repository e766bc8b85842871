/*
 * Fills a robber detail card with a countdown, name, leader icon and force, two rewards looked up
 * in GameSystem.Resources, a quality border, up to four resource slots and soldier rows. Assigning
 * Robber runs RefreshRobberDetailInfo, which finishes by rebuilding the rows through
 * RefreshArmyList. Rows are pooled: RemoveAllRobberArmyItem parks the shown rows in a queue under
 * the pre-battle UI's recycle node, and RefreshArmyList reuses queued rows before it instantiates
 * new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RobberDetailItem : MonoBehaviour
{
    public UILabel  robberName;
    public HeadIconForScaleItem headIconItem;
    public UILabel  forceValue; //兵力
    public UISprite rewardIcon1;
    public UILabel  rewardValue1;
    public UILabel  rewardName1;
    public UISprite rewardIcon2;
    public UILabel  rewardValue2;
    public UILabel  rewardName2;
    public UISprite[] ress;
    public UILabel[]  resNames;
    public UITable robberArmyList;
    public UISprite robberBorder;
    public UILabel  countDownLabel;
    public UIScrollView armyListScrollView;
    
    private Robber robber;
    private bool   isSelected;

    private List<Soldier> enemySoldiers   = new List<Soldier>(10);

    private Queue<ArmySimpleInfoItem> recycledRobberArmyItemQueue = new Queue<ArmySimpleInfoItem>(6);
    private List<ArmySimpleInfoItem>  robberArmyItemList          = new List<ArmySimpleInfoItem>(6);
    
    /// <summary>
    /// The setter stores the value before refreshing because every refresh step reads the field, so
    /// the value must be non-null.
    /// </summary>
    public Robber Robber
    {
        get 
        {
            return robber;
        }
        set 
        {
            robber = value;
            RefreshRobberDetailInfo();    
        }
    }
    
    public List<Soldier> EnemySoldiers
    {
        get 
        {
            return enemySoldiers;
        }
    }
    
    /// <summary>
    /// Selection shows only as scale, 1.2 times normal size when selected.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            transform.localScale = value? Vector3.one*1.2f : Vector3.one;      
        }
    }
    
    public void RefreshRobberDetailInfo()
    {
        // Scrolls the army list back to its start before the content changes.
        armyListScrollView.ResetPosition();

        // Counts the hours until the next 05:00 local time minus one, plus the minutes left in the
        // current hour. At 14:20, cd is 24 - 14 + 5 = 15, then 14 after the decrement, and the
        // minutes shown are 60 - 20 = 40. At 03:15 it gives 5 - 3 - 1 = 1 hour and 45 minutes.
        System.DateTime d = DateTime.Now;
        int hour   = d.Hour;
        int minute = d.Minute;
        int cd = 0;
        if(hour >= 5)
        {
            cd = 24- hour + 5;
        }
        else
        {
            cd = 5 - hour;
        }
        cd--;
        countDownLabel.text = string.Format(LocalizationTool.GetText("leave_time"), cd,  60-minute);
        
        robberName.text  = robber.name;
        headIconItem.HeroId = robber.leaderHeroId;
        forceValue.text = robber.totalForce.ToString();
        rewardIcon1.spriteName = GameSystem.Resources[robber.rewardId1].SpriteNameText;
        rewardIcon2.spriteName = GameSystem.Resources[robber.rewardId2].SpriteNameText;
        rewardValue1.text = "X " + robber.rewardCount1.ToString();
        rewardValue2.text = "X " + robber.rewardCount2.ToString();
        rewardName1.text = GameSystem.Resources[robber.rewardId1].NameText;
        rewardName2.text = GameSystem.Resources[robber.rewardId2].NameText;
        // Qualities 1 to 4 each pick a border sprite, and any other value keeps the sprite the
        // border already had.
        if(robber.quality == 1)
        {
            robberBorder.spriteName = "comp_44";
        }
        else if(robber.quality == 2)
        {
            robberBorder.spriteName = "comp_43";
        }
        else if(robber.quality == 3)
        {
            robberBorder.spriteName = "comp_42";
        }
        else if(robber.quality == 4)
        {
            robberBorder.spriteName = "comp_41";
        }
        // Exactly four slots are drawn, so ress and resNames need at least four entries. Resources
        // past the fourth are not shown, and unused slots are hidden.
        for (int i = 0; i < 4; i++) 
        {
            if(i < robber.ress.Count)
            {
                ress[i].gameObject.SetActive(true);
                resNames[i].gameObject.SetActive(true);
                ress[i].spriteName = robber.ress[i].SpriteNameText;
                resNames[i].text = robber.ress[i].NameText;
                ress[i].MakePixelPerfect();
            }
            else
            {
                ress[i].gameObject.SetActive(false);
                resNames[i].gameObject.SetActive(false);
            }
        }
        RefreshArmyList();
    }
    
    
    public void RefreshArmyList()
    {
        // Clearing first keeps the previous robber's rows off the table.
        RemoveAllRobberArmyItem();
        
        foreach (Soldier soldier in robber.soldiers)
        {              
            ArmySimpleInfoItem itemScript = null; 
            // A recycled row is moved back under the table; otherwise a new row is instantiated as
            // its child.
            if(recycledRobberArmyItemQueue.Count > 0)
            {
                itemScript = recycledRobberArmyItemQueue.Dequeue();
                itemScript.transform.parent = robberArmyList.transform;
            }
            else
            {
                       
                GameObject itemOfRobberArmy = NGUITools.AddChild(robberArmyList.gameObject, UISystem.Instance.preBattleUI.RobberArmyItemPrefab);
                itemScript = itemOfRobberArmy.GetComponent<ArmySimpleInfoItem>();    
            }
            
            itemScript.NameText = soldier.NameText;
            
            //兵种兵力
            itemScript.NumberText = soldier.PopulationCount.ToString();
            robberArmyItemList.Add(itemScript);
        }
        // Lays out the table once, after all rows are placed.
        robberArmyList.Reposition();
    }
    
    /// <summary>
    /// After this, each row object is in exactly one of the two collections: the reuse queue or the
    /// shown list.
    /// </summary>
    public void RemoveAllRobberArmyItem()
    {
        foreach (ArmySimpleInfoItem item in robberArmyItemList)
        {
            recycledRobberArmyItemQueue.Enqueue(item);
            item.transform.parent = UISystem.Instance.preBattleUI.recycle; 
        }
        robberArmyItemList.Clear();
    }
    
    

}
