/*
 * Shows how many more units of one soldier type can be added right now, and what that would take
 * in equipment, civilians and production inputs, and keeps those figures current while the dialog
 * is open. SetContent picks the soldier from GameSystem.Soldiers, subscribes to count changes on
 * its equipment resources, on the resources those are produced from, and on the soldier itself,
 * then runs CheckRequirement and shows the page. The event handlers only set a dirty flag, and
 * Update does the recalculation on the next frame, so several changes in one frame cost one pass.
 * Listeners are removed when the dialog leaves its queue or when SetContent switches to another
 * soldier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AutoAddSoldierDialog : FixedDialog {

	public UISprite[] equipmentSpriteArray;
	public UILabel[] equipmentLabelArray;

	public UISprite[] resourceSpriteArray;
	public UILabel[] resourceLabelArray;

	public UISprite civillianSprite;
	public UILabel civillianLabel;

	public UISprite soldierSprite;
	public UILabel soldierCountLabel;

	private Soldier mSoldier;

	private int mCurrentSoldierCount;
	private int mMaxSoldierCount;

	private List<SoldierRequirement> requirementList = new List<SoldierRequirement>();

	private CondiEquipmentProducer mCondiEquipmentProducer;

	private int mCanAddSoldierCount;

	private bool mNeedUpdate;

	private bool mIsInited;

	public int CanAddSoldierCount{
		get{ return mCanAddSoldierCount; }
	}
	
	public Soldier CurrentSoldier{
		get{ return mSoldier; }
	}

	/// <summary>
	/// Subscribes to Event_QuitQueue only once, however many times SetContent runs; the flag keeps
	/// the handler from being added again.
	/// </summary>
	private void Init(){
		if (mIsInited) {
			return;
		}

		Event_QuitQueue += (a) => {
			ClearEventListener();
		};

		mIsInited = true;
	}

	public void SetContent(SoldierId whichId){
		Init();

		// Old subscriptions must be removed while mSoldier still points at the previous soldier,
		// because ClearEventListener walks that soldier's own resource list.
		if(mSoldier != null){
			ClearEventListener();
		}

		mSoldier = null;
		
		if (GameSystem.Soldiers.ContainsKey(whichId)) {

			if(mCondiEquipmentProducer == null){
				mCondiEquipmentProducer = new CondiEquipmentProducer();
			}

			mSoldier = GameSystem.Soldiers[whichId];

			AddEventListener();

			mCurrentSoldierCount = mSoldier.PopulationCount;
			mMaxSoldierCount = mSoldier.MaxSoldierCount;
			
			// When the soldier is already at its cap, the page is not shown, but the listeners
			// above stay attached.
			if(mCurrentSoldierCount < mMaxSoldierCount){
				soldierSprite.spriteName = mSoldier.SpriteNameText;
				soldierSprite.MakePixelPerfect();
				
				CheckRequirement();

				SetPageVisible(true, 0, 0);
			}
		} 
	}
	
	/// <summary>
	/// Builds one requirement per equipment resource plus one for civilians and sorts them by owned
	/// count, smallest first. The smallest stock bounds the count; if that resource can be
	/// produced, the producer is asked for enough to reach the next stock, and the walk continues
	/// only if it made all of it. Example: wantToAdd 10, a producible sword at 3, civilians at 6:
	/// count 3, produce 6-3=3; if all 3 are made the count is 6, then civilians (type 1) stop the
	/// walk at 6.
	/// </summary>
	private void CheckRequirement(){
		int wantToAdd = mMaxSoldierCount - mCurrentSoldierCount;

		requirementList.Clear();

		for(int i = 0;i < mSoldier.SoldierData.ResourceList.Count;i ++){
			SoldierRequirement newSoldierNeed = new SoldierRequirement();
			newSoldierNeed.id = mSoldier.SoldierData.ResourceList[i];
			newSoldierNeed.ownedCount = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]].ResourceCount;
			newSoldierNeed.type = 0;
			newSoldierNeed.canProduce = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]].ResourceData.ConsumeResourceList.Count > 0;

			requirementList.Add(newSoldierNeed);
		}

		SoldierRequirement soldierReq = new SoldierRequirement();
		soldierReq.id = Convert.ToInt32(WorkerId.Civilian);
		soldierReq.ownedCount = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
		soldierReq.type = 1;
		soldierReq.canProduce = false;
		
		requirementList.Add(soldierReq);

		// Ascending order lets each entry act as the next ceiling on the count.
		requirementList.Sort(SortByResourceCountInc);

		// Called before the loop, so this pass's TakeEquipment and CondiProduce calls start from
		// the producer's reset state.
		mCondiEquipmentProducer.Reset();

		mCanAddSoldierCount = 0;

		//Calculate how much can be produced at most
		if(requirementList.Count > 0){
			for(int i = 0;i < requirementList.Count;i ++){
				// The count is replaced by this entry's stock, not added to it; earlier production
				// is assumed to have topped the lower entries up to this level.
				mCanAddSoldierCount = requirementList[i].ownedCount;
				if(mCanAddSoldierCount > wantToAdd){
					mCanAddSoldierCount = wantToAdd;
					break;
				}

				if(requirementList[i].type == 0 && requirementList[i].canProduce){
					int produceCount = 0;
					// Production aims only at the next entry's stock, since that entry caps the
					// count anyway; if that stock is above wantToAdd, the target is wantToAdd
					// instead.
					if(i + 1 < requirementList.Count){
						if(requirementList[i + 1].ownedCount > wantToAdd){
							produceCount = wantToAdd - mCanAddSoldierCount;
						}else{
							produceCount = requirementList[i + 1].ownedCount - mCanAddSoldierCount;
						}
					}else{
						produceCount = wantToAdd - mCanAddSoldierCount;

						// On the last entry, wantToAdd can already be below the stock, so the
						// target is clamped at zero.
						if(produceCount < 0){
							produceCount = 0;
						}
					}

					mCondiEquipmentProducer.TakeEquipment(GameSystem.Resources[(ResourceId)requirementList[i].id]);

					int reallyProduceCount = mCondiEquipmentProducer.CondiProduce(produceCount);

					mCanAddSoldierCount += reallyProduceCount;

					// A shortfall means this resource is the binding limit, so later entries
					// cannot raise the count.
					if(reallyProduceCount < produceCount){
						break;
					}
				}else{
					// Civilians and non-producible equipment cannot be topped up, so their stock
					// is the final count.
					break;
				}
			}
		}else{
			mCanAddSoldierCount = wantToAdd;
		}


		int j = 0;
		// Each equipment label shows the smaller of the count and the stock, which is the part
		// taken from stock. The sprite and label arrays need at least as many slots as the
		// resource list.
		for(j = 0;j < mSoldier.SoldierData.ResourceList.Count;j ++){
			equipmentSpriteArray[j].gameObject.SetActive(true);
			equipmentSpriteArray[j].spriteName = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[j]].SpriteNameText;
			equipmentSpriteArray[j].MakePixelPerfect();

			equipmentLabelArray[j].gameObject.SetActive(true);
			int ownCount = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[j]].ResourceCount;
			equipmentLabelArray[j].text = (mCanAddSoldierCount < ownCount ? mCanAddSoldierCount : ownCount).ToString();
		}

		for(; j < equipmentSpriteArray.Length;j ++){
			equipmentSpriteArray[j].gameObject.SetActive(false);
			equipmentLabelArray[j].gameObject.SetActive(false);
		}

		//refresh consuming resource
		for(j = 0;j < mCondiEquipmentProducer.ConsumingResourceList.Count;j ++){
			resourceSpriteArray[j].gameObject.SetActive(true);
			resourceSpriteArray[j].spriteName = GameSystem.Resources[mCondiEquipmentProducer.ConsumingResourceList[j].resourceId].SpriteNameText;
			resourceSpriteArray[j].MakePixelPerfect();
			
			resourceLabelArray[j].gameObject.SetActive(true);
			resourceLabelArray[j].text = mCondiEquipmentProducer.ConsumingResourceList[j].condiConsumedCount.ToString();
		}

		for(; j < resourceSpriteArray.Length;j ++){
			resourceSpriteArray[j].gameObject.SetActive(false);
			resourceLabelArray[j].gameObject.SetActive(false);
		}

		int civillianCount = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
		// Civilians shown are the smaller of the count and the current civilian population.
		civillianLabel.text = (mCanAddSoldierCount < civillianCount ? mCanAddSoldierCount : civillianCount).ToString();
		soldierCountLabel.text = mCanAddSoldierCount.ToString();
	}

	/// <summary>
	/// Also subscribes to the resources each equipment item is made from (the d1 field, read as a
	/// ResourceId), because their stock changes how much can be produced. ClearEventListener must
	/// remove exactly this same set.
	/// </summary>
	private void AddEventListener(){
		if(mSoldier != null){
			for(int i = 0;i < mSoldier.SoldierData.ResourceList.Count;i ++){
				Resource res = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]];
				res.Event_CountChanged += NeedUpdateRequirement;
				
				for(int j = 0;j < res.ResourceData.ConsumeResourceList.Count;j ++){
					Resource autoProduceRes = GameSystem.Resources[(ResourceId)(res.ResourceData.ConsumeResourceList[j].d1)];
					autoProduceRes.Event_CountChanged += NeedUpdateRequirement;
				}
			}

			mSoldier.Event_HeroMaxCount_Changed += NeedUpdateRequirement;
			mSoldier.Event_PopulationCountChanged_NoParameter += NeedUpdateRequirement;
		}
	}
	
	private void ClearEventListener(){
		if(mSoldier != null){
			for(int i = 0;i < mSoldier.SoldierData.ResourceList.Count;i ++){
				Resource res = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]];
				res.Event_CountChanged -= NeedUpdateRequirement;
				
				for(int j = 0;j < res.ResourceData.ConsumeResourceList.Count;j ++){
					Resource autoProduceRes = GameSystem.Resources[(ResourceId)(res.ResourceData.ConsumeResourceList[j].d1)];
					autoProduceRes.Event_CountChanged -= NeedUpdateRequirement;
				}
			}
			
			mSoldier.Event_HeroMaxCount_Changed -= NeedUpdateRequirement;
			mSoldier.Event_PopulationCountChanged_NoParameter -= NeedUpdateRequirement;
		}
	}	
	
	/// <summary>
	/// Adapts the Resource-parameter event signature to the parameterless dirty-flag setter.
	/// </summary>
	private void NeedUpdateRequirement(Resource a){
		NeedUpdateRequirement();
	}
	
	private void NeedUpdateRequirement(){
		mNeedUpdate = true;
	}
	
	private void Update(){
		if(mNeedUpdate){
			// Current and maximum counts are read again first, because the population and cap
			// events also set the flag.
			mCurrentSoldierCount = mSoldier.PopulationCount;
			mMaxSoldierCount = mSoldier.MaxSoldierCount;

			CheckRequirement();
			
			mNeedUpdate = false;
		}
	}
	
	private int SortByResourceCountInc(SoldierRequirement a, SoldierRequirement b){
		// Subtraction gives a negative, zero or positive result, which sorts by owned count in
		// ascending order.
		return a.ownedCount - b.ownedCount;
	}
	
	/// <summary>
	/// type 0 is an equipment resource whose id is a ResourceId; type 1 is the civilian population,
	/// with a WorkerId as its id.
	/// </summary>
	private class SoldierRequirement{
		public int type;//1 is population
		public int id;
		public int ownedCount;

		public bool canProduce;
	}
}
