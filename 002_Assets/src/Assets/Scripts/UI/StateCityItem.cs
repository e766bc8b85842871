/*
 * Represents one city on a state map: its sprite, glows, lord label and declare flag. The open
 * state is kept only as the sprite tint, so IsMyFamilyCityFlag reads it and must be set after
 * IsOpenCity. A click runs the migration flow when the world map is in prop-using mode, sending
 * the chosen prop and this city to the server and applying the reply in UseMigrationPropCallback.
 * Otherwise the click opens the city summary or the attack page.
 */
using GOLib;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

public class StateCityItem : MonoBehaviour {
    public UISprite cityImage;
    public GameObject cityGlowBlue;
    public GameObject cityGlowRed;
    public UILabel cityLordLabel;
    public UILabel cityNameLabel;
    public GameObject myDeclareFlag;

    public int locationIndex;
    public int cityNo;
    /// <summary>
    /// Compared with Player.FamilyId on click, to tell the summary request whether the city belongs
    /// to the player's family.
    /// </summary>
    public int ownerFamilyId;

    /// <summary>
    /// Tint for cities that are not open. IsOpenCity treats any tint other than pure white as
    /// closed.
    /// </summary>
    private static Color grayCityColor = new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f);

    public void Start() {
    }

    //NPC city item
    public void Init(NPCCityData cityData) {
        // Sprite name comes from the city type; for example, type 3 gives "city_3".
        cityImage.spriteName = string.Format("city_{0}", cityData.CityType);
        cityImage.MakePixelPerfect();
        cityLordLabel.gameObject.SetActive(false);
    }

    public bool IsMyFamilyCityFlag {
        set {
            // Blue glow for the player's family and red otherwise. Closed cities get neither glow.
            if(IsOpenCity) {
                cityGlowBlue.SetActive(value);
                cityGlowRed.SetActive(!value);
            }
            else {
                cityGlowBlue.SetActive(false);
                cityGlowRed.SetActive(false);
            }
        }
    }
    public bool IsOpenCity {
        get {
            return cityImage.color == Color.white;
        }
        set {
            cityImage.color = value ? Color.white : grayCityColor;
        }
    }
    public bool IsMyDeclareCity {
        get {
            return myDeclareFlag.activeSelf;
        }
        set {
            myDeclareFlag.SetActive(value);
        }
    }

    #region UI interactive callback function
    public void ItemOnClick() {
        // In prop-using mode every click returns after this block. If no migration prop is picked,
        // nothing happens.
        if (UISystem.Instance.worldMapUI.PropUsingMode) {
            if (UISystem.Instance.worldMapUI.MigrationPropId != PropId.Empty) {
                // Choosing the city the player already lives in only shows a notice and sends no
                // request.
                if (cityNo == Player.CityNo) {
                    UISystem.ShowDialog(LocalizationTool.GetText("migrate_target_same"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
                }
                else {
                    NPCCityData data = DataManager.GetNPCCityData(cityNo);
                    string state = LocalizationTool.GetText("state_" + data.State);
                    string cityName = LocalizationTool.GetText("npc_city_name_" + cityNo);
                    // The confirm text fills {0} with the state name and {1} with the city name.
                    // The request is sent only when the player answers yes.
                    UISystem.ShowDialog(string.Format(LocalizationTool.GetText("migrate_confirm_"), state, cityName), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate (bool flag) {
                        if(flag) {
                            NetworkManager.UseMigrationProp(UISystem.Instance.worldMapUI.MigrationPropId, cityNo, UseMigrationPropCallback);
                        }
                    }, null, string.Empty, string.Empty, true);
                }
            }

            return;
        }

        if (!IsOpenCity) {
            UISystem.ShowDialog(TextManager.GetText("ac_this_city_not_open_ac"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty,true);
        }
        else if(cityNo != 0) {
            // cityNo 0 skips the summary request and opens the attack page directly.
            NetworkManager.GetCitySummery(cityNo, ownerFamilyId == Player.FamilyId, CitySummary.GetCitySummeryFinish);
        }
        else {
            UISystem.Instance.attackCityUI.ShowPage(cityNo);
        }
    }

    private void UseMigrationPropCallback(JsonObject data, JsonObject msg) {
        //{'propNum': 5, 'cityID': 40000601, 'code': 0}
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log("UseMigrationPropCallback --------------- with code:" + code + " data:" + data);

        // propID is read from msg, the request side, while the new city and the remaining count
        // come from data.
        if (NetworkManager.CODE_OK == code) {
            PropId propId = (PropId)System.Convert.ToInt32(msg["propID"]);
            int cityId = System.Convert.ToInt32(data["cityID"]);
            int propNum = System.Convert.ToInt32(data["propNum"]);
            Player.CityNo = cityId;
            GameSystem.Props[propId].PropCount = propNum;

            // Success and failure close onto the same path: back to the state view, then into the
            // workshop's prop stock tab.
            UISystem.ShowDialog(LocalizationTool.GetText("migrate_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, () => {
                UISystem.Instance.worldMapUI.ShowState();
                UISystem.Instance.mainUI.ButtonWorkshopOnClick();
                UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
            }, string.Empty, string.Empty, true);
        }
        else {
            UISystem.ShowDialog(LocalizationTool.GetText("migrate_failed"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, () => {
                UISystem.Instance.worldMapUI.ShowState();
                UISystem.Instance.mainUI.ButtonWorkshopOnClick();
                UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
            }, string.Empty, string.Empty, true);
        }

        // Cleared on every reply, whether or not the migration succeeded.
        UISystem.Instance.worldMapUI.MigrationPropId = PropId.Empty;
    }
    #endregion
}
