/*
 * Loads family shop slots from the server, either for free or by paying diamonds, and stores them
 * as FamilyShopdata. Each slot is shown in a pooled FamilyShopItem in a grid ordered by slot
 * position. Buying sends the slot, resource id and count. It then marks the matching row sold,
 * deducts the price locally and grants the returned reward. Init runs lazily, only once, from
 * every public entry point. OnEnable reloads the shop the first time and again after each
 * quit-queue event from the family UI.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// Holds one shop slot. The field defaults are replaced when a slot is parsed from a server
/// response.
/// </summary>
public class FamilyShopdata
{
    public int rid;
    public int num;
    public int price;
    public bool isCut;
    public int type = 1;
    public int pos = 1;
    public int currency = 1001;
    public bool canBuy = true;
}

public class FamilyShopContent : MonoBehaviour 
{
	public UILabel familyCoinLabel;
	public UIGrid grid;
	public UIScrollView scrollView;
	public Transform recycle;

	private GameObject mFamilyShopItemPrefab;

	private bool mIsInited = false;

	private List<FamilyShopItem> mFamilyShopItemList = new List<FamilyShopItem>();
	private List<FamilyShopdata> mFamilyShopDataList = new List<FamilyShopdata>();
	private List<FamilyShopItem> mRecycledFamilyShopItemList = new List<FamilyShopItem>();
    private bool mCanRefresh = true;

	/// <summary>
	/// Init this instance.
	/// </summary>
	private void Init()
	{
		if (!mIsInited)
		{
			mFamilyShopItemPrefab = Resources.Load("Prefab/FamilyShopItem") as GameObject;
			// Alphabetic sorting makes the grid order rows by their object names, which
			// RefreshItems sets to the zero-padded slot position.
			grid.sorting = UIGrid.Sorting.Alphabetic;

			// The coin label follows every family coin count change after the first Init.
			GameSystem.Resources[ResourceId.FamilyCoin].Event_CountChanged += (Resource a) =>
			{
				UpdateFamilyCoin();
			};
			UpdateFamilyCoin();

            // Re-arms the one-shot refresh each time the family UI leaves its queue.
            UISystem.Instance.familyUI.Event_QuitQueue += (BaseUI a) =>
            {
                mCanRefresh = true;
            };

			mIsInited = true;

		}
	}

    void OnEnable()
    {
        // mCanRefresh starts true, so the first enable refreshes. Later enables skip the refresh
        // until the quit-queue event sets the flag again.
        if (mCanRefresh && UISystem.Instance.familyUI != null)
        {
            RefreshShopItemsFreely();
            mCanRefresh = false;
        }
    }

	private void UpdateFamilyCoin()
	{
		familyCoinLabel.text = GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount.ToString();
	}

	/// <summary>
	/// Buies the shop item.
	/// </summary>
	/// <param name="whichItem">Which item.</param>
	public void BuyShopItem(FamilyShopItem whichItem)
	{
		Init();
		NetworkManager.BuyFamilyShopItem(whichItem.FamilyShopData.pos, whichItem.FamilyShopData.rid, whichItem.FamilyShopData.num, BuyShopItemCallback);
	}

	void BuyShopItemCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("BuyShopItemCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			int pos = System.Convert.ToInt32(data["pos"]);
			// The loop is bounded by the data count but indexes the item list; both lists have the
			// same length after RefreshItems. The local deduction uses the slot's own currency id
			// and price, so a price of 50 lowers that resource by 50.
			for (int i = 0; i < mFamilyShopDataList.Count; i++)
			{
				if (mFamilyShopItemList[i].FamilyShopData.pos == pos)
				{
					mFamilyShopItemList[i].IsSold = true;
					GameSystem.ChangeResourceCount((ResourceId)mFamilyShopItemList[i].FamilyShopData.currency, -mFamilyShopItemList[i].FamilyShopData.price);
					break;
				}
			}

            // The purchased goods come from the response's reward object, not from the slot data.
            ItemHelper.ReceiveItems(data["reward"] as SimpleJson.JsonObject, true, true, false);
		}
	}

	/// <summary>
	/// Refreshs the shop items freely.
	/// </summary>
	public void RefreshShopItemsFreely()
	{
		Init();

		// Without a family nothing is requested: the list is emptied and every row is recycled.
		if(Player.FamilyId == 0 || Player.Family == null)
        {
            mFamilyShopDataList.Clear();
            RefreshItems();
        }
        else
        {
            NetworkManager.GetFamilyShopData(RefreshShopItemsFreelyCallback);
        }
	}

	void RefreshShopItemsFreelyCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RefreshShopItemsFreeCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			mFamilyShopDataList.Clear();
			SimpleJson.JsonArray list = data["data"] as SimpleJson.JsonArray;
			for (int i = 0; i < list.Count; i++)
			{
				SimpleJson.JsonObject itemData = list[i] as SimpleJson.JsonObject;
				FamilyShopdata shopData = new FamilyShopdata();
				shopData.type = System.Convert.ToInt32(itemData["type"]);
				shopData.pos = System.Convert.ToInt32(itemData["pos"]);
				shopData.rid = System.Convert.ToInt32(itemData["rid"]);
				shopData.num = System.Convert.ToInt32(itemData["num"]);
				shopData.price = System.Convert.ToInt32(itemData["price"]);
				shopData.currency = System.Convert.ToInt32(itemData["currency"]);
				// canBuy and isCut arrive as numbers, and any value above 0 counts as true.
				shopData.canBuy = System.Convert.ToInt32(itemData["canBuy"]) > 0 ? true : false;
				shopData.isCut = System.Convert.ToInt32(itemData["isCut"]) > 0 ? true : false;
				mFamilyShopDataList.Add(shopData);
			}
			RefreshItems();
		}
	}

	/// <summary>
	/// Refreshs the shop items by money.
	/// </summary>
	public void RefreshShopItemsByMoney()
	{
		Init();

        // The diamond check is local. On a shortfall the dialog offers a jump to the recharge
        // screen instead of sending the request.
        if (Player.YuanBao >= Player.FamilyShopResetCost)
        {
            NetworkManager.RefreshFamilyShopData(RefreshShopItemsByMoneyCallback);
        }
        else
        {
			UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
        }
	}

	void RefreshShopItemsByMoneyCallback(SimpleJson.JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RefreshShopItemsByMoneyCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			mFamilyShopDataList.Clear();
			SimpleJson.JsonArray list = data["data"] as SimpleJson.JsonArray;
			for (int i = 0; i < list.Count; i++)
			{
				SimpleJson.JsonObject itemData = list[i] as SimpleJson.JsonObject;
				FamilyShopdata shopData = new FamilyShopdata();
				shopData.type = System.Convert.ToInt32(itemData["type"]);
				shopData.pos = System.Convert.ToInt32(itemData["pos"]);
				shopData.rid = System.Convert.ToInt32(itemData["rid"]);
				shopData.num = System.Convert.ToInt32(itemData["num"]);
				shopData.price = System.Convert.ToInt32(itemData["price"]);
				shopData.currency = System.Convert.ToInt32(itemData["currency"]);
				shopData.canBuy = System.Convert.ToInt32(itemData["canBuy"]) > 0 ? true : false;
				shopData.isCut = System.Convert.ToInt32(itemData["isCut"]) > 0 ? true : false;
				mFamilyShopDataList.Add(shopData);
			}
			// Unlike the free refresh, this response also carries the diamond balance after
			// paying, and that balance replaces the local value.
			Player.YuanBao = System.Convert.ToInt32(data["diamond"]);
			RefreshItems();
		}
	}

	/// <summary>
	/// Refreshs the items.
	/// </summary>
	private void RefreshItems()
	{
		// Pads or trims the row list to the data count; when the counts are equal nothing changes.
		// Rows come from or go to the recycle pool, oldest first.
		int itemCountChange = mFamilyShopDataList.Count - mFamilyShopItemList.Count;
		if (itemCountChange >= 0)
		{
			for (int i = 0; i < itemCountChange; i++)
			{
				AddNewItem();
			}
		}
		else
		{
			for (int i = 0; i < -itemCountChange; i++)
			{
				RecycleUnusedItem();
			}
		}
		for (int i = 0; i < mFamilyShopDataList.Count; i++)
		{
			mFamilyShopItemList[i].Reset(mFamilyShopDataList[i]);
			// Each name is the slot position padded to three digits, so pos 7 gives 007. This
			// makes alphabetic grid sorting match numeric order for positions below 1000.
			mFamilyShopItemList[i].gameObject.name = string.Format("{0:000}", mFamilyShopDataList[i].pos);
		}

		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Adds the new item.
	/// </summary>
	private void AddNewItem()
	{
		if (mRecycledFamilyShopItemList.Count > 0)
		{
			FamilyShopItem itemComponent = mRecycledFamilyShopItemList[0];
			itemComponent.transform.parent = grid.transform;
			mFamilyShopItemList.Add(itemComponent);
			mRecycledFamilyShopItemList.Remove(itemComponent);
		}
		else
		{
			GameObject newObject = NGUITools.AddChild(grid.gameObject, mFamilyShopItemPrefab);
			FamilyShopItem itemComponent = newObject.GetComponent<FamilyShopItem>();
			mFamilyShopItemList.Add(itemComponent);
		}
	}

	/// <summary>
	/// Recycles the unused item.
	/// </summary>
	private void RecycleUnusedItem()
	{
		if (mFamilyShopItemList.Count > 0)
		{
			FamilyShopItem itemComponent = mFamilyShopItemList[0];
			itemComponent.transform.parent = recycle;
			mFamilyShopItemList.Remove(itemComponent);
			mRecycledFamilyShopItemList.Add(itemComponent);
		}
	}
}
