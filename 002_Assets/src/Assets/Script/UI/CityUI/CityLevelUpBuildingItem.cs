/*
 * Shows one building that the city upgrade needs. It shows the building's image and name, plus the
 * required level in green when met and red when not, along with a matching state icon. Setting
 * Building moves the level-change handler from the old building to the new one, so the row redraws
 * when that building levels up. A click closes pages down to the main UI and opens the building
 * page centred on this building.
 */
using UnityEngine;

public class CityLevelUpBuildingItem : MonoBehaviour {
    public UISprite buildingSprite;
    public UISprite stateSprite;
    public UILabel titleLabel;
    public UILabel requiredLevelLabel;
    public UISprite[] dynamicSprites;

    private Building building;
    public Building Building {
        get { return building; }
        // Refresh runs even when the value is null and reads the building, so a non-null building
        // must be assigned.
        set {
            if (building != null) {
                building.Event_LevelChanged -= BuildingLevelChanged;
            }

            building = value;

            if (building != null) {
                building.Event_LevelChanged += BuildingLevelChanged;
            }

            Refresh();
        }
    }
    void Start() {
        // Requests the building atlas for the listed sprites; once it loads, the sprite is resized
        // to its pixel size.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, OnAtlasLoaded);
    }

    void OnAtlasLoaded() {
        buildingSprite.MakePixelPerfect();
    }

    public void Refresh() {
        buildingSprite.spriteName = building.BuildingData.Image;
        buildingSprite.MakePixelPerfect();

        int requiredLevel = City.GetNeedBuildingLevel((int)building.Id);
        // Picks the green or red look depending on whether the building meets the required level.
        if (City.CheckUpgradeRequire((int)building.Id, requiredLevel)) {
            stateSprite.spriteName = "ui_component_0008";
            titleLabel.text = string.Format("[683a01]{0}[-]", building.NameText);
            requiredLevelLabel.text = string.Format("[9bed30]{0}[-][9bed30]{1}[-]", requiredLevel, LocalizationTool.GetText("level"));
        } else {
            stateSprite.spriteName = "ui_component_0009";
            titleLabel.text = string.Format("[683a01]{0}[-]", building.NameText);
            requiredLevelLabel.text = string.Format("[ff1b00]{0}[-][ff1b00]{1}[-]", requiredLevel, LocalizationTool.GetText("level"));
        }
    }

    public void ItemOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.PopPageStopAt(UISystem.Instance.mainUI);
        UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
        UISystem.Instance.buildingUI.CenterOnBuildingItem(building);
    }

    private void BuildingLevelChanged(Building building) {
        Refresh();
    }
}
