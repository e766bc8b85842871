/*
 * Shows a resource's icon, name and a number that follows the resource's count, follows its
 * production rate, or is set directly. The ResourceNumberType setter swaps event subscriptions on
 * the current resource to match the mode, and DisplayNumberSign adds or strips a leading sign. The
 * text colour marks a negative rate, and a positive rate on a full resource. Init hooks the store
 * house building so that colour refreshes. Resource should be assigned before ResourceNumberType,
 * because subscriptions attach to whichever resource is held at that moment.
 */
using UnityEngine;

public class ResourceItem : MonoBehaviour {
	public UISprite sprite;
	public UILabel nameLabel;
	public UILabel numberLabel;
	
	public UIEventTrigger eventTrigger;
	
	Resource resource;
	ResourceNumberType resourceNumberType;
	bool displayNumberSign;
	
	Color positiveNumberColor = new Color(88/255f, 75/255f, 38/255f);
	Color negativeNumberColor = Color.red;
	Color storeHouseFullNumberColor = Color.gray;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public Resource Resource{
		get{
			return resource;
		}
		set{
			// Only the icon and name change here; the number text and the event subscriptions are
			// left to ResourceNumberType.
			resource = value;
			sprite.spriteName = resource.SpriteNameText;
			sprite.MakePixelPerfect();
			nameLabel.text = resource.NameText;
		}
	}
	
	public string NumberText{
		get{
			return numberLabel.text;
		}
		set{
			// With the sign on, the value must parse as an integer; it is reformatted so 12 shows
			// as +12 and 0 as +0.
			if(displayNumberSign){
				numberLabel.text = System.Convert.ToInt32(value).ToString("+0;-0");
			}else{
				numberLabel.text = value;
			}
		}
	}
	
	public ResourceNumberType ResourceNumberType{
		get{
			return resourceNumberType;
		}
		set{
			resourceNumberType = value;
			// The colour is refreshed before the subscriptions switch, so it already reflects the
			// new mode.
			RefreshTextColor();
			switch(resourceNumberType)
			{
			// Each mode detaches the other modes' handlers before attaching its own. Custom
			// detaches them all and leaves the text unchanged.
			case ResourceNumberType.SyncCount:
				if(resource != null)
				{
					resource.Event_ProduceRateChanged -= ResourceProduceRateChanged;
					resource.Event_CountChanged -= ResourceCountChangedForRate;
					resource.Event_CountChanged += ResourceCountChanged;
				    NumberText = resource.ResourceCount.ToString();
				}
				break;
			case ResourceNumberType.SyncProduceRate:
				if(resource != null)
				{
					resource.Event_CountChanged -= ResourceCountChanged;
					// In rate mode a count change also redraws the rate text.
					resource.Event_CountChanged += ResourceCountChangedForRate;
					resource.Event_ProduceRateChanged += ResourceProduceRateChanged;
					NumberText = resource.ProduceRate.ToString();
				}
				break;
			case ResourceNumberType.Custom:
				if(resource != null)
				{
					resource.Event_CountChanged -= ResourceCountChanged;
					resource.Event_CountChanged -= ResourceCountChangedForRate;
					resource.Event_ProduceRateChanged -= ResourceProduceRateChanged;
				}
				break;
			}
		}
	}
	
	public bool DisplayNumberSign{
		get{
			return displayNumberSign;
		}
		set{
			displayNumberSign = value;
			RefreshTextColor();
			if(displayNumberSign){
				switch(resourceNumberType)
				{
				case ResourceNumberType.SyncCount:
					NumberText = resource.ResourceCount.ToString();
					break;
				case ResourceNumberType.SyncProduceRate:
					NumberText = resource.ProduceRate.ToString();
					break;
				case ResourceNumberType.Custom:
					NumberText = System.Convert.ToInt32(NumberText).ToString("+0;-0");
					break;
				}
			}else{
				// Strips only a leading + or - character, so +12 becomes 12 and -3 becomes 3.
				if(NumberText[0].Equals('+') || NumberText[0].Equals('-'))
				{
					NumberText = NumberText.Substring(1);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Subscribes to the store house building's events; each call adds the handlers again.
	/// </summary>
	public void Init(){
		GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged += HandleStoreHouseLevelChanged;
		GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed += HandleStoreHouseProduceImpactChanged;
	}
	
	void ResourceCountChanged(Resource resource){
		NumberText = resource.ResourceCount.ToString();
		RefreshTextColor();
	}
	
	void ResourceCountChangedForRate(Resource resource){
		NumberText = resource.ProduceRate.ToString();
		RefreshTextColor();
	}
	
	void ResourceProduceRateChanged(Resource resource){
		NumberText = resource.ProduceRate.ToString();
		RefreshTextColor();
	}
	
	void RefreshTextColor(){
		// Only a signed production-rate display is coloured by value. A negative rate uses
		// negativeNumberColor, a positive rate on a full resource uses storeHouseFullNumberColor,
		// and a rate of exactly zero keeps positiveNumberColor.
		if(displayNumberSign && resourceNumberType == ResourceNumberType.SyncProduceRate){
			
			numberLabel.color = resource.ProduceRate < 0 ? negativeNumberColor : positiveNumberColor;
			if(resource.ProduceRate > 0 && GameSystem.IsResourceFull(resource.Id))
			{
				
				numberLabel.color = storeHouseFullNumberColor;
			}
		}else{
			numberLabel.color = positiveNumberColor;
		}
	}
	
	void HandleStoreHouseLevelChanged(Building building){
		RefreshTextColor();
	}
	
	void HandleStoreHouseProduceImpactChanged(){
		RefreshTextColor();
	}
	
	/// <summary>
	/// Opens the description dialog for the held resource.
	/// </summary>
	public void ItemOnClick()
	{
		UISystem.ShowResourceDescDialog(resource);
	}
}
