/*
 * Shows one family in a list. Assigning Family fills the name, member count, icon, slogan and
 * required city level from that object. Assigning Selected swaps three pairs of background objects
 * and retints the name outline and the slogan backing. Start hands dynamicSprites to the dynamic
 * atlas provider for the Family atlas.
 */
using UnityEngine;

/// <summary>
/// 家族列表显示的单元
/// </summary>
public class FamilyItem : MonoBehaviour 
{
	public GameObject backgroundUnSelected;
	public GameObject backgroundSelected;

    public GameObject backgroundUnselected2;
    public GameObject backgroundSelected2;

    public GameObject backgroundUnselected3;
    public GameObject backgroundSelected3;

    public UISprite familyNameBg;
    public UISprite familySloganBg;

    public UISprite logoSprite;
	public FamilyIconContent familyIconContent;

	/// <summary>
	/// The name label.
	/// </summary>
	public UILabel nameLabel;
	/// <summary>
	/// The memeber count label.
	/// </summary>
	public UILabel memeberCountLabel;
	/// <summary>
	/// The slogan label.
	/// </summary>
	public UILabel sloganLabel;
	/// <summary>
	/// The require city level label.
	/// </summary>
	public UILabel requireCityLevelLabel;

    public UISprite[] dynamicSprites;
    private Family family; 
	public Family Family 
	{
		get 
		{
			return family;
		} 
        set
        {
            // The field is stored even when null, but the labels are rewritten only for a non-null
            // family, so a null assignment leaves the previous family's text on screen.
            family = value;
            if (family != null) 
            {
                // Produces the level, the localized level word, two spaces and then the name. For
                // level 3 this is "3", the level text, two spaces and the family name.
                nameLabel.text = string.Format("{0}{1}  {2}", family.Level, TextManager.GetText("level"), family.Name);
                memeberCountLabel.text = string.Format("{0}/{1}", family.MemberNumber, family.LevelData.MemberLimit);

                familyIconContent.Reset(family.FamilyIconId, family.FamilyIconOutlineId, family.FamilyIconString);

                sloganLabel.text = family.Slogan;

                // The localization key is built from the entry level number, so each level needs
                // its own key, such as require_city_level_5.
                requireCityLevelLabel.text = LocalizationTool.GetText("require_city_level_"+family.MinLevelToEnter);
            }
        }
	}

	private bool selected;
	public bool Selected
	{
		get
		{
			return selected;
		}

		set
		{
			selected = value;
			// Each selected and unselected object in a pair is set to the opposite state, so after
			// any assignment exactly one object of each pair is active.
			if (selected)
            {
				backgroundSelected.SetActive(true);
                backgroundSelected2.SetActive(true);
                backgroundSelected3.SetActive(true);

				backgroundUnSelected.SetActive(false);
                backgroundUnselected2.SetActive(false);
                backgroundUnselected3.SetActive(false);

                nameLabel.effectColor = new Color(170f / 255, 59f / 255, 31f / 255);
                familySloganBg.color = Color.white;
			} 
            else 
            {
				backgroundSelected.SetActive(false);
                backgroundSelected2.SetActive(false);
                backgroundSelected3.SetActive(false);

				backgroundUnSelected.SetActive(true);
                backgroundUnselected2.SetActive(true);
                backgroundUnselected3.SetActive(true);

                nameLabel.effectColor = new Color(118f / 255, 61f / 255, 11f / 255);
                familySloganBg.color = new Color(0.8f, 0.8f, 0.8f);
            }
		}
	}

    private void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites, null);
    }
}
