/*
 * Displays one resource or prop in a grid cell and follows its count. Assigning Resource moves the
 * count-changed subscription from the old resource to the new one and redraws the icon, quality
 * frame and count. Hero-soul resources get a generated icon and the person atlas; all others get a
 * sprite from the main atlas. When the count reaches zero or below, the item hands itself back to
 * the workshop UI for recycling. A click opens a description dialog, or for props a dialog whose
 * confirmation applies the resource's effect.
 */
using System;
using UnityEngine;

public class PropResourceItem : MonoBehaviour
{
	public UISprite backgroundSprite;
	public UISprite outlineSprite;
	public UISprite iconSprite;
	public UITexture iconTexture;
	public UISprite highlightSprite;
    public Transform iconRoot;
    public GameObject commonContent;
	public UILabel countLabel;
	
	private Resource mResource;
	public Resource Resource
	{
		get
		{
			return mResource;
		}
		// Unsubscribing from the previous resource first stops its count changes from driving this
		// cell after reuse. Assigning null only unsubscribes and leaves the icon, frame and count
		// as they were.
		set
		{
			if(mResource != null)
			{
				mResource.Event_CountChanged -= OnResourceCountChanged;
			}
			
			mResource = value;
			
			if(mResource != null)
			{
				mResource.Event_CountChanged += OnResourceCountChanged;
				UpdateAll();
			}
		}
	}

	private UIAtlas mainAtlas;
    private UIAtlas personAtlas;
	
	/// <summary>
	/// The atlases are loaded in Awake so UpdateQuality can swap them in when a Resource is
	/// assigned.
	/// </summary>
	void Awake()
	{
		mainAtlas = (UIAtlas)Resources.Load("Atlas/Main", typeof(UIAtlas));
        personAtlas = (UIAtlas)Resources.Load("Atlas/Person", typeof(UIAtlas));
	}
	
	private void Clear()
	{
		if(mResource != null)
		{
			mResource.Event_CountChanged -= OnResourceCountChanged;
		}
	}
	
	private void UpdateAll()
	{
		UpdateIcon();
		UpdateQuality();
		UpdateCountLabel();
		
		// Running the count handler right away means a resource already at zero is recycled as
		// soon as it is assigned.
		OnResourceCountChanged(mResource);
	}
	
	private void UpdateIcon()
	{
		if(mResource == null)
		{
			ResourceFXManager.RecycleResourceFX(this.transform);
			return;
		}

        // Hero souls hide the common sprite content and get an icon built under iconRoot, at 1.6
        // scale, from the hero's id.
        if (mResource is ResourceAgentForHeroSoul)
        {
            commonContent.SetActive(false);
            iconRoot.gameObject.SetActive(true);
            iconRoot.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            iconSprite.enabled = false;
            iconTexture.enabled = false;
            highlightSprite.enabled = false;
            BaseAdaptedItemData haid = ItemHelper.CreateAdaptedItemData((int)(mResource as ResourceAgentForHeroSoul).HeroSoul.Hero.Id, ItemType.HeroSoul);
            ItemHelper.GetIconItem(haid, iconRoot, false, false);
        }
        else
        {
            commonContent.SetActive(true);
            iconRoot.gameObject.SetActive(false);
            iconSprite.spriteName = mResource.SpriteNameText;
            iconSprite.enabled = true;
            iconTexture.enabled = false;
            highlightSprite.enabled = true;
            iconSprite.MakePixelPerfect();
        }
	}
	
	private void UpdateQuality()
	{
		if(mResource == null)
		{
			return;
		}

        if (mResource is ResourceAgentForHeroSoul)
        {
            outlineSprite.atlas = personAtlas;
            backgroundSprite.atlas = personAtlas;
            // For hero souls, the quality goes into the sprite names, so quality 3 gives
            // hero_soul_fg_3 and hero_soul_bg_3.
            outlineSprite.spriteName = string.Format("hero_soul_fg_{0}", mResource.ResourceData.Quality);
            backgroundSprite.spriteName = string.Format("hero_soul_bg_{0}", mResource.ResourceData.Quality);
        }
        else
        {
            outlineSprite.atlas = mainAtlas;
            backgroundSprite.atlas = mainAtlas;
            // Quality is 1-based here, so quality 1 reads entry 0 of the outline array.
            outlineSprite.spriteName = Constant.qualityOutlineSpriteNameArray2[mResource.ResourceData.Quality - 1];
            string sprNameBg = string.Format("comp_19");
            backgroundSprite.spriteName = sprNameBg;
        }		
	}
	
	private void UpdateCountLabel()
	{
		if(mResource == null)
		{
			countLabel.text = "0";
			return;
		}
		
		countLabel.text = mResource.ResourceCount.ToString();
	}
	
	private void OnResourceCountChanged(Resource resource)
	{
        if (mResource.ResourceCount <= 0)
        {
			UISystem.Instance.workshopUI.RecyclePropResourceItem(this);
			UISystem.Instance.workshopUI.MarkAsPropItemsChanged();
        }
        else
        {
			UpdateCountLabel();
		}
		
	}	
		
    public void ItemOnClick()
    {
		// Any type other than Prop_ResourceProp only shows its description.
		if (this.Resource.ResourceData.ResourceType != (int)ResourceType.Prop_ResourceProp)
        {
			UISystem.ShowResourceDescDialog(this.Resource);
        }
		else
        {
			UISystem.ShowPropDialog(this.Resource, new Action<bool>(ConfirmCallback));
        }
    }

    private void ConfirmCallback(bool flag)
    {
        // The effect runs only when the dialog reports true and a resource is still assigned.
        if (flag)
        {
            if (this.Resource != null)
            {
				this.Resource.DoEffect ();
            }
        }
    }
}
