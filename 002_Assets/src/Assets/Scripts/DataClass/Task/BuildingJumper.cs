/*
 * Resolves a building from the target id at construction, then opens the building screen and
 * centers the list on that building.
 */
using UnityEngine;

public class BuildingJumper : BaseTaskJumper
{
    Building mBuilding;
    public BuildingJumper(int targetId)
    {
        mBuilding = GameSystem.Buildings[(BuildingId)targetId];
    }
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonBuildingOnClick();
        UISystem.Instance.buildingUI.CenterOnBuildingItem(mBuilding);
    }
}
