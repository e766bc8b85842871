/*
 * Holds how many souls of one hero are owned. Names, description and sprite are formatted once in
 * the constructor from the hero's texts, and a resource agent wraps this object. Setting Count
 * raises Event_Count_Changed.
 */
using UnityEngine;

public class HeroSoul
{
    public System.Action<HeroSoul> Event_Count_Changed;

    public HeroSoul(Hero hero, int count) 
    {
        mHero = hero;
        mResource = new ResourceAgentForHeroSoul(this);
        mCount = count;
        // These texts are computed only here, and nothing in this class recomputes them.
        nameText = string.Format(TextManager.GetText("soul_name"), hero.NameText);
        nameSimpleText = string.Format(TextManager.GetText("soul_name"), hero.NameSimpleText);
        descriptionText = string.Format(TextManager.GetText("soul_description"), hero.NameText);
        spriteNameText = hero.SpriteNameText;
    }

    #region Property
    Hero mHero;

    /// <summary>
    /// 将领魂对应的武将
    /// </summary>
    public Hero Hero { get { return mHero; } }

    ResourceAgentForHeroSoul mResource;

    public Resource Resource { get { return mResource; } }

    /// <summary>
    /// 当前将领魂数
    /// </summary>
    int mCount;
    public int Count
    {
        get { return mCount; }
        set
        {
            // The event is raised on every assignment, even when the value is unchanged.
            mCount = value;
            if (Event_Count_Changed != null)
                Event_Count_Changed(this);
        }
    }

    string nameSimpleText;
    public string NameSimpleText { get { return nameSimpleText; } }
    string nameText;
    /// <summary>
    /// 名称
    /// </summary>
    public string NameText { get { return nameText; } }
    string descriptionText;
    /// <summary>
    /// 描述
    /// </summary>
    public string DescriptionText { get { return descriptionText; } }
    string spriteNameText;
    /// <summary>
    /// 头像名称
    /// </summary>
    public string SpriteNameText { get { return spriteNameText; } }
    #endregion
}
