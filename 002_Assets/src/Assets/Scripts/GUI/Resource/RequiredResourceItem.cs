/*
 * Shows an amount of a Resource that some action needs, colouring the number by whether the
 * current count covers it. Setting Resource moves the count-changed subscription from the old
 * resource to the new one and shows or hides the whole object; a null Resource hides it.
 * RequiredAmount updates the text and colour once a resource is held.
 */
using UnityEngine;

public class RequiredResourceItem : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel numberLabel;
	public UISprite iconSprite;
	public Color normalColor = new Color(29/255f, 154/255f, 0/255f);
	public Color disableColor = Color.red;
	public bool showName;
	
	Resource resource;
	int requiredAmount;
	
	public Resource Resource
	{
		get{
			return resource;
		}
		set{
			// Unsubscribing before replacing stops the previous resource from calling back into
			// this item.
			if(resource != null){
				resource.Event_CountChanged -= RefreshRequiredAmountColor;
			}
			resource = value;
			if(resource != null){
				this.gameObject.SetActive (true);
				resource.Event_CountChanged += RefreshRequiredAmountColor;
				RefreshAll();
			}else{
				this.gameObject.SetActive (false);
			}
		}
	}
	
	public int RequiredAmount{
		get{
			return requiredAmount;
		}
		set{
			requiredAmount = value;
			if(resource != null){
				RefreshRequiredAmount();
				RefreshRequiredAmountColor(null);
			}
		}
	}
	
	void Start () {
		if(!showName)
		{
			nameLabel.gameObject.SetActive(false);
		}
		else {
			nameLabel.gameObject.SetActive(true);
		}
	}
	
	void RefreshAll(){
		if(resource != null){
			iconSprite.spriteName = resource.SpriteNameText;
			iconSprite.MakePixelPerfect();
			nameLabel.text = resource.NameText;
			RefreshRequiredAmount();
			RefreshRequiredAmountColor(null);
		}
	}
	
	void RefreshRequiredAmount(){
		numberLabel.text = requiredAmount.ToString();	
	}
	
	//Parameter is for the sake of event delegation. makes no sense in this case.
	void RefreshRequiredAmountColor(Resource whichResource){
		// A count equal to the requirement is enough: a count of 5 against 5 uses normalColor.
		if(resource.ResourceCount < requiredAmount){
			numberLabel.color = disableColor;
		}else{
			numberLabel.color = normalColor;
		}
	}
	
}
