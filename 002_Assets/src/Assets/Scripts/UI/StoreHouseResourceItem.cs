/*
 * Shows one stored resource with its icon, name and count, and tints the count red once it reaches
 * the storehouse limit. It redraws when the resource count changes or when the storehouse
 * building's level or produce impact changes. The Resource setter moves the resource subscription,
 * while the building subscriptions are added in Start and removed in RemoveEvent.
 */
using UnityEngine;
using GOLib;

public class StoreHouseResourceItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel resName;
    public UILabel count;
    public UIEventTrigger eventTrigger;

    private Resource resource;
    public Resource Resource
    {
        get
        {
            return resource;
        }
        set
        {
            // Unsubscribes from the old resource before switching, so that resource stops
            // redrawing this item.
            if (resource != null)
            {
                resource.Event_CountChanged -= ResourceCountChanged;
            }

            resource = value;

            if (resource != null)
            {
                resource.Event_CountChanged += ResourceCountChanged;
            }

            // Refresh reads the resource's fields, so it expects a resource to be set.
            Refresh();
        }
    }

    public void RemoveEvent()
    {
        if(resource != null)
        {
            resource.Event_CountChanged -= ResourceCountChanged;
            GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged -= HandleStoreHouseLevelChanged;
            GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed -= HandleStoreHouseProduceImpactChanged;
        }
        // Clears every click handler on the trigger, not only one.
        eventTrigger.onClick = null;
    }

    void Start()
    {
        GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged += HandleStoreHouseLevelChanged;
        GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed += HandleStoreHouseProduceImpactChanged;
    }

    public void Refresh()
    {
        icon.spriteName = resource.SpriteNameText;
        icon.MakePixelPerfect();
        resName.text = resource.NameText;
        count.text = resource.ResourceCount.ToString();

        int maxCount = GameSystem.GetStoreHouseLimit();

        // For example, with a limit of 1000, a count of 1000 or more shows red, and 999 shows the
        // normal brown.
        count.color = resource.ResourceCount >= maxCount ? Constant.ColorByteToFloat(252,28,39,255)
            : Constant.ColorByteToFloat(87, 78, 35, 255);
    }

    #region event processing
    private void ResourceCountChanged(Resource resource)
    {
        Refresh();
    }

    private void HandleStoreHouseLevelChanged(Building building)
    {
        Refresh();
    }

    private void HandleStoreHouseProduceImpactChanged()
    {
        Refresh();
    }
    #endregion
}
