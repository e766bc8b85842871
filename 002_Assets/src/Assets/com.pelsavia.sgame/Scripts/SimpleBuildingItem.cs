/*
 * Clickable building thumbnail: assigning Building sets its image and name, and a click opens the
 * building description dialog.
 */
using UnityEngine;

public class SimpleBuildingItem : MonoBehaviour 
{
    public UISprite   buildingSprite;
    public UILabel    nameLabel;
    
    public UISprite[] dynamicSprites;
    
    private Building building;
    
    public Building Building
    {
        get 
        {
            return building;
        }
        
        set 
        {
            // The value must be non-null, since its data is read at once.
            building = value;
            
            buildingSprite.spriteName = building.BuildingData.Image;
            buildingSprite.MakePixelPerfect();
            
            nameLabel.text = building.NameText;
        }
    }
    
    void Start()
    {
        // Requests the dynamic building atlas for this prefab and resizes the sprite again once
        // the atlas is provided.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, delegate()
        {
            buildingSprite.MakePixelPerfect();    
        });
    }
    
    void Update()
    {
    }
    
    void OnClick()
    {
        UISystem.ShowBuildingDescDialog(building);
    }
}
