/*
 * Turns rewards, given either as pair lists or as JSON objects with parallel "type", "id" and
 * "num" arrays, into RewardData lists, JSON, display text and changes to game state. ReceiveItems
 * walks the parallel arrays and adds each reward to the matching GameSystem or Player store. It
 * can also show resource-change popups, a hero reward dialog or a soul-conversion tip, and it adds
 * any "hero2spirit" entries to hero soul counts. GetIconItem picks an icon kind from an item's
 * ItemType, then reuses a matching icon under a root or instantiates one from prefabs that Init
 * must have loaded first. CreateAdaptedItemData maps an ItemType to a BaseAdaptedItemData
 * subclass. Each subclass looks up its game object by id and supplies sprite name, atlas, name,
 * owned-count text, icon scale, offset and an info dialog for one item.
 */
using System;
using GOLib.ExtendType;
using SimpleJson;
using System.Collections.Generic;
using UnityEngine;

public class ItemHelper
{
    /// <summary>
    /// These prefab fields are static and stay null until Init runs; CreateIconItem instantiates
    /// from them, so Init must be called before GetIconItem has to build a new icon.
    /// </summary>
    private static GameObject heroSoulIconPrefab;
    private static GameObject commonIconPrefab;
    private static GameObject heroIconPrefab;
    private static GameObject soldierIconPrefab;
    private static GameObject vipExpIconPrefab;

    public static void Init()
    {
        // Resources.Load returns null when nothing exists at the path, and the as cast gives null
        // for an asset that is not a GameObject; in both cases the field is left null, with no
        // check here.
        heroSoulIconPrefab = Resources.Load("Prefab/IconItemPrefabs/HeroSoulIconItem") as GameObject;
        commonIconPrefab = Resources.Load("Prefab/IconItemPrefabs/CommonIconItem") as GameObject;
        heroIconPrefab = Resources.Load("Prefab/IconItemPrefabs/HeroIconItem") as GameObject;
        soldierIconPrefab = Resources.Load("Prefab/IconItemPrefabs/SoldierIconItem") as GameObject;
        vipExpIconPrefab = Resources.Load("Prefab/IconItemPrefabs/VipExpIconItem") as GameObject;
    }

    /// <summary>
    /// Pair key is type, value is id and num.
    /// </summary>
    public static RewardDataObject ConvertPairDataToRewardData(List<Pair<int, Pair<int, int>>> pairDatas)
    {
        RewardDataObject rDataObj = new RewardDataObject();
        List<RewardData> list = new List<RewardData>();
        // A null list yields an object with an empty rewardList, never a null one. Each pair
        // becomes one RewardData in order: d1 is cast to ItemType, d2.d1 is the id and d2.d2 the
        // count, so the pair (3, (7, 50)) gives type value 3, id 7 and count 50.
        if (pairDatas != null)
        {
            for (int i = 0; i < pairDatas.Count; i++)
            {
                list.Add(new RewardData((ItemType)pairDatas[i].d1, pairDatas[i].d2.d1, pairDatas[i].d2.d2));
            }
        }

        rDataObj.rewardList = list;
        return rDataObj;
    }

    /// <summary>
    /// Pair key is type, value is id and num.
    /// </summary>
    public static JsonObject ConvertPairDataToJsonData(List<Pair<int, Pair<int, int>>> pairDatas)
    {
        // The three arrays are parallel: index i in each describes one reward. This is the layout
        // that ReceiveItems, GetRewardText and the Combine methods read.
        JsonObject jo = new JsonObject();

        JsonArray typeArray = new JsonArray();
        JsonArray idArray = new JsonArray();
        JsonArray numArray = new JsonArray();

        // With null input the object gets no keys at all, so ReceiveItems returns early on it
        // because its Count is 0; an empty list instead gives three empty arrays.
        if (pairDatas != null)
        {
            for (int i = 0; i < pairDatas.Count; i++)
            {
                typeArray.Add((int)(pairDatas[i].d1));
                idArray.Add(pairDatas[i].d2.d1);
                numArray.Add(pairDatas[i].d2.d2);
            }

            jo["type"] = typeArray;
            jo["id"] = idArray;
            jo["num"] = numArray;
        }

        return jo;
    }

    public static RewardDataObject ReceiveItems(JsonObject rewards, bool needDisplayResourceChange = false, bool needShowHeroGained = false, bool needShowHeroSoulConvert = false)
    {
        RewardDataObject rDataObj = new RewardDataObject();
        List<RewardData> list = new List<RewardData>();

        // The early return happens before rewardList and convertedHeroSoulList are assigned, so
        // the returned object keeps whatever RewardDataObject sets by default.
        if (rewards == null || rewards.Count <= 0)
        {
            return rDataObj;
        }

        // This list exists only when heroes are to be shown; it collects hero rewards for the
        // dialog, apart from the full list that is returned.
        List<RewardData> heroRewardList = null;
        if (needShowHeroGained)
        {
            heroRewardList = new List<RewardData>();
        }

        JsonArray typeArray = rewards["type"] as JsonArray;
        JsonArray idArray = rewards["id"] as JsonArray;
        JsonArray numArray = rewards["num"] as JsonArray;

        // The length of typeArray drives the loop, and idArray and numArray are read at the same
        // index, so both need at least as many entries. Convert.ToInt32 accepts whichever numeric
        // type the JSON parser stored.
        for (int i = 0; i < typeArray.Count; i++)
        {
            ItemType rewardType = (ItemType)Convert.ToInt32(typeArray[i]);
            int rewardID = Convert.ToInt32(idArray[i]);
            int rewardNum = Convert.ToInt32(numArray[i]);

            // Resource and YuanBao share the ResourceId id space, and rewardNum is passed to
            // ChangeResourceCount as an amount to change by, not a new total.
            if (rewardType == ItemType.Resource || rewardType == ItemType.YuanBao)
            {
				GameSystem.ChangeResourceCount((ResourceId)rewardID, rewardNum);
                if (needDisplayResourceChange)
                {
					UISystem.DisplayResourceChanged(GameSystem.Resources[(ResourceId)rewardID], rewardNum);
                }
            }
            else if (rewardType == ItemType.Prop)
            {
				GameSystem.Props[(PropId)rewardID].PropCount += rewardNum;
                if (needDisplayResourceChange)
                {
					UISystem.DisplayResourceChanged(GameSystem.Props[(PropId)rewardID].Resource, rewardNum);
                }
            }
            else if (rewardType == ItemType.Hero)
            {
				// A hero is granted at most once: if it is already gained nothing changes, but the
				// reward is still added to the returned list and, when needShowHeroGained is set,
				// to the dialog.
				if (!GameSystem.Heros[(HeroId)rewardID].Gained)
				{
					GameSystem.Heros[(HeroId)rewardID].Gain(1, true);
				}

                if (needShowHeroGained)
                {
                    heroRewardList.Add(new RewardData(rewardType, rewardID, rewardNum));
                }
            }
            else if (rewardType == ItemType.Soldier)
            {
				GameSystem.Soldiers[(SoldierId)rewardID].PopulationCount += rewardNum;
            }
            else if (rewardType == ItemType.AP)
            {
                // The id is ignored for AP; the count is added to the player's fractional AP
                // value.
                Player.APFloat += rewardNum;
            }
            else if (rewardType == ItemType.VIP)
            {
                // For VIP, num is a level, not an increase, and the level only rises: at Vip 3,
                // num 2 leaves it at 3 and num 5 sets it to 5.
                if (rewardNum > Player.Vip)
                {
                    Player.Vip = rewardNum;
                }
            }
            else if (rewardType == ItemType.VipExp)
            {
                Player.VipExp += rewardNum;
            }
            else if (rewardType == ItemType.HeroSoul)
            {
                GameSystem.HeroSouls[(HeroId)rewardID].Count += rewardNum;
                if (needDisplayResourceChange)
                {
                    UISystem.DisplayResourceChanged(GameSystem.HeroSouls[(HeroId)rewardID].Resource, rewardNum);
                }
            }

            // Every entry is appended, including a gained hero and a type that matched none of the
            // branches above.
            list.Add(new RewardData(rewardType, rewardID, rewardNum));
        }

        rDataObj.rewardList = list;

        List<ConvertedHeroSoulData> convertedHeroSoulList = new List<ConvertedHeroSoulData>();
        // Each "hero2spirit" object holds an "id" and a "num", and the num is added to that hero's
        // soul count, for example {id: 5, num: 20} adds 20 souls to hero 5. No resource-change
        // popup is shown for these entries.
        if (rewards.ContainsKey("hero2spirit"))
        {
            JsonArray hero2spirit = rewards["hero2spirit"] as JsonArray;
            foreach (JsonObject jso in hero2spirit)
            {
                ConvertedHeroSoulData chsData = new ConvertedHeroSoulData();
                chsData.heroId = (HeroId)Convert.ToInt32(jso["id"]);
                chsData.count = Convert.ToInt32(jso["num"]);
                convertedHeroSoulList.Add(chsData);
                GameSystem.HeroSouls[chsData.heroId].Count += chsData.count;
            }
        }

        // The dialog lists only the hero rewards together with the converted soul list, and it
        // opens only when at least one hero reward was collected.
        if (needShowHeroGained && heroRewardList != null && heroRewardList.Count > 0)
        {
            RewardDataObject heroRDataObj = new RewardDataObject();
            heroRDataObj.rewardList = heroRewardList;
            heroRDataObj.convertedHeroSoulList = convertedHeroSoulList;

            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), heroRDataObj);
        }

        // The conversion tip appears only when the hero dialog was not requested, and it is called
        // even if convertedHeroSoulList is empty.
        if (needShowHeroSoulConvert && !needShowHeroGained)
        {
            UISystem.Instance.rewardDlg.ShowHeroConvertToHeroSoulTip(convertedHeroSoulList);
        }

        // The returned object holds the full reward list; the hero dialog's object shares this
        // same converted-soul list instance.
        rDataObj.convertedHeroSoulList = convertedHeroSoulList;
        return rDataObj;
    }

    /// <summary>
    /// Builds one display string from the same parallel arrays without changing any game state;
    /// entries are joined with "、", and null input returns an empty string.
    /// </summary>
    public static string GetRewardText(JsonObject rewards)
    {
        string rewardText = string.Empty;

        if (rewards != null)
        {
            JsonArray typeArray = rewards["type"] as JsonArray;
            JsonArray idArray = rewards["id"] as JsonArray;
            JsonArray numArray = rewards["num"] as JsonArray;

            for (int i = 0; i < typeArray.Count; i++)
            {
                ItemType rewardType = (ItemType)Convert.ToInt32(typeArray[i]);
                int rewardID = Convert.ToInt32(idArray[i]);
                int rewardNum = Convert.ToInt32(numArray[i]);

                if (rewardType == ItemType.Resource || rewardType == ItemType.YuanBao)
                {
					// Each entry is written as a name, an "x" and the count, so a resource with
					// count 100 becomes "<name>x100".
					rewardText += string.Format("{0}x{1}", GameSystem.Resources[(ResourceId)rewardID].NameText, rewardNum);
                }
                else if (rewardType == ItemType.Prop)
                {
					rewardText += string.Format("{0}x{1}", GameSystem.Props[(PropId)rewardID].NameText, rewardNum);
                }
                else if (rewardType == ItemType.Hero)
                {
					// A hero already gained is dropped through continue, which also skips the
					// separator step for that index; a hero not yet gained always reads "x1",
					// whatever its num.
					if (!GameSystem.Heros[(HeroId)rewardID].Gained)
                    {
						rewardText += string.Format("{0}x1", GameSystem.Heros[(HeroId)rewardID].NameText);
                    }
                    else
                    {
						continue;
                    }
                }
                else if (rewardType == ItemType.Soldier)
                {
					rewardText += string.Format("{0}x{1}", GameSystem.Soldiers[(SoldierId)rewardID].SimpleNameText, rewardNum);
                }
                else if (rewardType == ItemType.AP)
                {
					rewardText += string.Format("{0}x{1}", LocalizationTool.GetText("ap"), rewardNum);
                }
                else if (rewardType == ItemType.VIP)
                {
					// VIP is written as "VIP" followed directly by the level, with no "x".
					rewardText += string.Format("VIP{0}", rewardNum);
                }
                else if (rewardType == ItemType.VipExp)
                {
                    rewardText +=  string.Format("{0}x{1}", LocalizationTool.GetText("vip_exp"), rewardNum);
                }
                else if (rewardType == ItemType.HeroSoul)
                {
					rewardText += string.Format("{0}x{1}", GameSystem.HeroSouls[(HeroId)rewardID].NameText, rewardNum);
                }

                // A separator is added after every index except the last: for three entries the
                // text reads "Ax1、Bx2、Cx3".
                if (i < typeArray.Count - 1)
                {
                    rewardText += "、";
                }
            }

            //find in hero to hero soul converted data and join the full text
            if (rewards.ContainsKey("hero2spirit"))
            {
                JsonArray ja = rewards["hero2spirit"] as JsonArray;
                for (int i = 0; i < ja.Count; i++)
                {
                    JsonObject jo = ja[i] as JsonObject;
                    HeroId heroId = (HeroId)Convert.ToInt32(jo["id"]);
                    int num = Convert.ToInt32(jo["num"]);

					rewardText += string.Format("{0}x{1}", GameSystem.HeroSouls[heroId].NameText, num);
                    if (i < ja.Count - 1)
                    {
                        rewardText += "、";
                    }
                }
            }
        }

        return rewardText;
    }

    /// <summary>
    /// Concatenates the three arrays of each input in array order and skips null inputs. The result
    /// always has all three keys, with empty arrays when nothing is added.
    /// </summary>
    public static JsonObject CombineRewardsArray(JsonObject[] rewards)
    {
        JsonObject returnObj = new JsonObject();
        returnObj["type"] = new JsonArray();
        returnObj["id"] = new JsonArray();
        returnObj["num"] = new JsonArray();

        // For example, {type:[1], id:[2], num:[10]} followed by {type:[4], id:[0], num:[1]} gives
        // type [1,4], id [2,0] and num [10,1]. Each non-null input must hold all three arrays.
        for (int i = 0; i < rewards.Length; i++)
        {
            if (rewards[i] != null)
            {
                (returnObj["type"] as JsonArray).AddRange(rewards[i]["type"] as JsonArray);
                (returnObj["id"] as JsonArray).AddRange(rewards[i]["id"] as JsonArray);
                (returnObj["num"] as JsonArray).AddRange(rewards[i]["num"] as JsonArray);
            }
        }

        return returnObj;
    }

    /// <summary>
    /// Does the same concatenation as CombineRewardsArray; params also lets callers pass the
    /// objects inline as separate arguments.
    /// </summary>
    public static JsonObject CombineRewards(params JsonObject[] rewards)
    {
        JsonObject returnObj = new JsonObject();
        returnObj["type"] = new JsonArray();
        returnObj["id"] = new JsonArray();
        returnObj["num"] = new JsonArray();

        for (int i = 0; i < rewards.Length; i++)
        {
            if (rewards[i] != null)
            {
                (returnObj["type"] as JsonArray).AddRange(rewards[i]["type"] as JsonArray);
                (returnObj["id"] as JsonArray).AddRange(rewards[i]["id"] as JsonArray);
                (returnObj["num"] as JsonArray).AddRange(rewards[i]["num"] as JsonArray);
            }
        }

        return returnObj;
    }

    /// <summary>
    /// Returns null when pItem or iconRoot is null; otherwise it returns an active icon under
    /// iconRoot that has been refreshed with pItem.
    /// </summary>
    public static BaseIconItem GetIconItem(BaseAdaptedItemData pItem, Transform iconRoot, bool showFX = false, bool recycleOtherIconItemUnderRoot = false)
    {
        if (pItem == null || iconRoot == null) { return null; }

        // Types not listed in the switch keep the common icon kind; VipExp and Prop also map to
        // common here.
        BaseIconItem.IconItemType itemType = BaseIconItem.IconItemType.common;
        switch (pItem.ItemType)
        {
            case ItemType.Resource:
            case ItemType.YuanBao:
            case ItemType.AP:
            case ItemType.Contribution:
            case ItemType.VIP:
            case ItemType.VipExp:
            case ItemType.Prop:
                itemType = BaseIconItem.IconItemType.common;
                break;
            case ItemType.Hero:
                itemType = BaseIconItem.IconItemType.hero;
                break;
            case ItemType.HeroSoul:
                itemType = BaseIconItem.IconItemType.heroSoul;
                break;
            case ItemType.Soldier:
                itemType = BaseIconItem.IconItemType.soldier;
                break;

        }

        // The true argument includes inactive children. Icons of another kind are hidden; when
        // several match, the last one found is used, and earlier matches keep their current active
        // state.
        BaseIconItem[] iconItems = iconRoot.GetComponentsInChildren<BaseIconItem>(true);
        BaseIconItem iconItem = null;
        if (iconItems != null)
        {
            for (int i = 0; i < iconItems.Length; ++i)
            {
                if (iconItems[i].UsedIconItemType == itemType)
                {
                    iconItem = iconItems[i];
                }
                else
                {
                    iconItems[i].gameObject.SetActive(false);
                }
            }
        }

        // A new icon is built only when no matching one exists, so repeated calls on the same root
        // reuse one icon for each kind.
        if (iconItem == null)
        {
             iconItem = CreateIconItem(itemType, iconRoot);
        }

        iconItem.gameObject.SetActive(true);
        iconItem.RefreshIcon(pItem);

        // Resource FX is checked only for a Resource item when showFX is set; in every other case
        // RecycleResourceFX runs on the root, including after the icon switches to another type.
        if (showFX && pItem.ItemType == ItemType.Resource)
        {
            ResourceFXManager.CheckIfNeedResourceFX((ResourceId)pItem.ItemId, iconRoot);
        }
        else
        {
            ResourceFXManager.RecycleResourceFX(iconRoot);
        }

        return iconItem;
    }

    /// <summary>
    /// NGUITools.AddChild instantiates the prefab as a child of the root; the matching icon
    /// component is then read from the new object.
    /// </summary>
    private static BaseIconItem CreateIconItem(BaseIconItem.IconItemType whichType, Transform iconRoot)
    {
        BaseIconItem iconItem = null;
        GameObject goObj = null;

        switch (whichType)
        {
            case BaseIconItem.IconItemType.common:
                goObj = NGUITools.AddChild(iconRoot.gameObject, commonIconPrefab);
                iconItem = goObj.GetComponent<CommonIconItem>();
                break;
            case BaseIconItem.IconItemType.hero:
                goObj = NGUITools.AddChild(iconRoot.gameObject, heroIconPrefab);
                iconItem = goObj.GetComponent<HeroIconItem>();
                break;
            case BaseIconItem.IconItemType.heroSoul:
                goObj = NGUITools.AddChild(iconRoot.gameObject, heroSoulIconPrefab);
                iconItem = goObj.GetComponent<HeroSoulIconItem>();
                break;
            case BaseIconItem.IconItemType.soldier:
                goObj = NGUITools.AddChild(iconRoot.gameObject, soldierIconPrefab);
                iconItem = goObj.GetComponent<SoldierIconItem>();
                break;
            case BaseIconItem.IconItemType.vipExp:
                goObj = NGUITools.AddChild(iconRoot.gameObject, vipExpIconPrefab);
                iconItem = goObj.GetComponent<VipExpIconItem>();
                break;
        }

        // Stamping the kind on the new icon is what lets GetIconItem find and reuse it on later
        // calls.
        iconItem.UsedIconItemType = whichType;
        return iconItem;
    }

    /// <summary>
    /// Types without a case, Contribution among them, get a NullAdaptedItemData, which logs a
    /// warning when it is created.
    /// </summary>
    public static BaseAdaptedItemData CreateAdaptedItemData(int id, ItemType type)
    {
        BaseAdaptedItemData item = null;

        switch (type)
        {
            case ItemType.AP:
                item = new APAdaptedItemData(id, type);
                break;
            case ItemType.Hero:
                item = new HeroAdaptedItemData(id, type);
                break;
            case ItemType.Prop:
                item = new PropAdaptedItemData(id, type);
                break;
            case ItemType.Resource:
            case ItemType.YuanBao:
                item = new ResourceAdaptedItemData(id, type);
                break;
            case ItemType.Soldier:
                item = new SoldierAdaptedItemData(id, type);
                break;
            case ItemType.VIP:
                item = new VipAdaptedItemData(id, type);
                break;
            case ItemType.VipExp:
                item = new VipExpAdaptedItemData(id, type);
                break;
            case ItemType.HeroSoul:
                item = new HeroSoulAdaptedItemData(id, type);
                break;
            default:
                item = new NullAdaptedItemData(id, type);
                break;
        }

        return item;
    }
}

/// <summary>
/// Holds the id and type of one item; how the id is read depends on the type, and subclasses
/// resolve it against the matching GameSystem dictionary.
/// </summary>
public abstract class BaseAdaptedItemData
{
    /// <summary>
    /// ResourceId, PropId, SoldierId or HeroId
    /// </summary>
    private int mItemId;
    private ItemType mItemType;

    public BaseAdaptedItemData(int id, ItemType type)
    {
        mItemId = id;
        mItemType = type;
    }

    public abstract string SpriteName { get; }
    public abstract UIAtlas Atlas { get; }
    /// <summary>
    /// The base dialog and owned-count text do nothing or return empty, so subclasses that have no
    /// count or no dialog can leave them alone.
    /// </summary>
    public virtual void ShowInfoDialog() { }
    public abstract string Name { get; }
    public ItemType ItemType
    {
        get
        {
            return this.mItemType;
        }
    }
    public int ItemId
    {
        get
        {
            return this.mItemId;
        }
    }

    public virtual string GetCurrentOwnText()
    {
        return string.Empty;
    }

    /// <summary>
    /// Icons default to unit scale and zero offset; subclasses override these to fit their own
    /// sprites.
    /// </summary>
    public virtual Vector3 IconScale
    {
        get
        {
            return Vector3.one;
        }
    }

    public virtual Vector3 IconPositionOffset
    {
        get
        {
            return Vector3.zero;
        }
    }
}

public class ResourceAdaptedItemData : BaseAdaptedItemData
{
    private Resource mResource = null;

    public ResourceAdaptedItemData(int id, ItemType type) : base(id, type)
    {
        // Precondition: id must be a key in GameSystem.Resources. Otherwise a warning is logged
        // and mResource stays null, and SpriteName, Name and GetCurrentOwnText then dereference
        // that null.
        if (! GameSystem.Resources.TryGetValue((ResourceId)id, out this.mResource))
        {
            Debug.LogWarning("ResourceAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get 
        {
            return this.mResource.SpriteNameText;
        }
    }

    public override UIAtlas Atlas
    {
        get 
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Resource];
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowResourceDescDialog(this.mResource);
    }

    public override string Name
    {
        get 
        {
            return this.mResource.NameText;
        }
    }

    public override string GetCurrentOwnText()
    {
		// The localized "current_own_" text is formatted with the owned count as argument {0}.
		return string.Format(LocalizationTool.GetText("current_own_"), this.mResource.ResourceCount);
    }
}

public class PropAdaptedItemData : BaseAdaptedItemData
{
    private Prop mProp = null;

    public PropAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        // An id missing from GameSystem.Props logs a warning and leaves mProp null, and every
        // member below reads it.
        if (!GameSystem.Props.TryGetValue((PropId)id, out this.mProp))
        {
            Debug.LogWarning("PropAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get
        {
            return this.mProp.SpriteNameText;
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Resource];
        }
    }

    public override void ShowInfoDialog()
    {
        // Props use the description dialog of their underlying Resource.
        UISystem.ShowResourceDescDialog(this.mProp.Resource);
    }

    public override string Name
    {
        get
        {
            return this.mProp.NameText;
        }
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), this.mProp.PropCount);
    }
}

public class HeroAdaptedItemData : BaseAdaptedItemData
{
    private Hero mHero = null;

    public HeroAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        // An id missing from GameSystem.Heros leaves mHero null after the warning, and the members
        // below dereference it.
        if (!GameSystem.Heros.TryGetValue((HeroId)id, out this.mHero))
        {
            Debug.LogWarning("HeroAdaptedItem : invalid Id : " + id);
        }
    }

    public override string SpriteName
    {
        get
        {
            return this.mHero.SpriteNameText;
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return null;
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowHeroDescDialog(this.mHero);
    }

    public override string Name
    {
        get
        {
            return this.mHero.NameSimpleText;
        }
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.68f, 0.68f, 0.68f);
        }
    }
}

public class SoldierAdaptedItemData : BaseAdaptedItemData
{
    private Soldier mSoldier = null;
    private Vector3 mOffset = Vector3.zero;

    public SoldierAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        if (!GameSystem.Soldiers.TryGetValue((SoldierId)id, out this.mSoldier))
        {
            Debug.LogWarning("SoldierAdaptedItem : invalid Id : " + id);
        }
        else
        {
            // The offset is set only when the soldier lookup succeeds; if it fails, the offset
            // stays zero and the warning is logged.
            this.mOffset = new Vector3(0f, -42f, 0f);
        }
    }

    public override string SpriteName
    {
        get
        {
            return this.mSoldier.SpriteNameText;
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Person];
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowSoldierDescDialog(this.mSoldier);
    }

    public override string Name
    {
        get 
        {
            return this.mSoldier.SimpleNameText;
        }
    }

    public override Vector3 IconPositionOffset
    {
        get
        {
            return this.mOffset;
        }
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.75f, 0.75f, 0.75f);
        }
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), this.mSoldier.PopulationCount);
    }
}

public class APAdaptedItemData : BaseAdaptedItemData
{
    /// <summary>
    /// AP needs no lookup: the id is ignored, and the sprite and name are fixed.
    /// </summary>
    public APAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {

    }

    public override string SpriteName
    {
        get
        {
            return "game_ap";
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Resource];
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("ap_description"), null, ConfirmStyle.NoButton);
    }

    public override string Name
    {
        get
        {
            return LocalizationTool.GetText("ap");
        }
    }
}

public class VipAdaptedItemData : BaseAdaptedItemData
{
    /// <summary>
    /// VIP ignores the id and uses a fixed sprite, atlas and name.
    /// </summary>
    public VipAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
    }

    public override string SpriteName
    {
        get
        {
            return "gift_bag_icon";
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Main];
        }
    }

    public override string Name
    {
        get
        {
            return "VIP";
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("vip_description"), null, ConfirmStyle.NoButton);
    }
}

public class VipExpAdaptedItemData : BaseAdaptedItemData
{
    /// <summary>
    /// VIP experience ignores the id; it uses a fixed sprite and a scale that is wider on x and y
    /// than on z.
    /// </summary>
    public VipExpAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
    }

    public override string SpriteName
    {
        get
        {
            return "vip_exp";
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Resource];
        }
    }

    public override string Name
    {
        get
        {
            return LocalizationTool.GetText("vip_exp");
        }
    }

    public override void ShowInfoDialog()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("vip_exp_description"), null, ConfirmStyle.NoButton);
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(1.2f, 1.2f, 1f);
        }
    }
}

public class HeroSoulAdaptedItemData : BaseAdaptedItemData
{
    private HeroSoul mHeroSoul = null;

    public HeroSoulAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        // Hero souls are keyed by HeroId, so the id shares the hero id space; if the lookup fails,
        // mHeroSoul stays null.
        if (!GameSystem.HeroSouls.TryGetValue((HeroId)id, out this.mHeroSoul))
        {
            Debug.LogWarning("HeroSoulAdaptedItemData : invalid Id : " + id);   
        }
    }

    public override string SpriteName
    {
        get
        {
            return this.mHeroSoul.SpriteNameText;
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return null;
        }
    }

    public override void ShowInfoDialog()
    {
        // The info dialog for a soul shows the description of the hero it belongs to.
        UISystem.ShowHeroDescDialog(this.mHeroSoul.Hero);
    }

    public override string Name
    {
        get
        {
            return this.mHeroSoul.NameSimpleText;
        }
    }

    public override Vector3 IconScale
    {
        get
        {
            return new Vector3(0.68f, 0.68f, 0.68f);
        }
    }

    public override string GetCurrentOwnText()
    {
        return string.Format(LocalizationTool.GetText("current_own_"), this.mHeroSoul.Count);
    }
}

public class NullAdaptedItemData : BaseAdaptedItemData
{
    public NullAdaptedItemData(int id, ItemType type)
        : base(id, type)
    {
        // The warning prints the type as an integer; this item shares VIP's sprite and atlas, has
        // an empty name and shows no dialog.
        Debug.LogWarning("NullAdaptedItem : a NullAdaptedItem has been created, please check 'type', type :  " + Convert.ToInt32(type));
    }

    public override string SpriteName
    {
        get
        {
            return "gift_bag_icon";
        }
    }

    public override UIAtlas Atlas
    {
        get
        {
            return UISystem.staticAtlasDict[StaticAtlasEnum.Main];
        }
    }

    public override void ShowInfoDialog()
    {
    }

    public override string Name
    {
        get
        {
            return string.Empty;
        }
    }
}
