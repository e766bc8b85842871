/*
 * Presents a HeroSoul as a Resource so it can be shown and changed like any other resource. The
 * constructor builds the base data from the soul's hero (its id, quality, type 101 and an empty
 * consume list) and subscribes to the soul's count event, which is passed on through
 * OnCountChanged. Count, name, sprite and description are all read from the soul.
 */
using System;
using System.Collections.Generic;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;

public class ResourceAgentForHeroSoul : Resource
{
	public const int HERO_SOUL_RESOURCE_TYPE = 101;

	private HeroSoul mHeroSoul;
	public HeroSoul HeroSoul
	{
		get
		{
			return mHeroSoul;
		}
	}

	public ResourceAgentForHeroSoul(HeroSoul heroSoul)
		: base((ResourceId)Convert.ToInt32(heroSoul.Hero.Id), CreateResourceData(heroSoul.Hero))
	{
		mHeroSoul = heroSoul;
		mHeroSoul.Event_Count_Changed += OnHeroSoulCountChanged;
	}

	private static ResourceData CreateResourceData(Hero hero)
	{
		ResourceData data = new ResourceData();
		data.ID = Convert.ToInt32(hero.Id);
		data.ResourceType = HERO_SOUL_RESOURCE_TYPE;
		data.Quality = hero.HeroData.Quality;
		data.ConsumeResourceList = new List<Pair<int, int>>();
		return data;
	}

	private void OnHeroSoulCountChanged(HeroSoul heroSoul)
	{
		OnCountChanged();
	}

	public override int ResourceCount
	{
		get
		{
			return mHeroSoul.Count;
		}
	}

	public override void SetCount(int count)
	{
		// Negative counts are stored as zero, e.g. SetCount(-3) leaves 0.
		mHeroSoul.Count = count < 0 ? 0 : count;
	}

	public override string NameText
	{
		get
		{
			return mHeroSoul.NameText;
		}
	}

	public override string SpriteNameText
	{
		get
		{
			return mHeroSoul.SpriteNameText;
		}
	}

	public override string DescriptionText
	{
		get
		{
			return mHeroSoul.DescriptionText;
		}
	}
}
