/*
 * Displays one family member row. Assigning FamilyMember sets the name, a role-specific color and
 * localized role text, the city level name, and a role-based background tint. It also shows the
 * last login time for anyone other than the local player, and the head icon. The head icon comes
 * from a sprite atlas, or from a texture loaded through Hero when the id resolves to no atlas.
 */
using UnityEngine;

public class FamilyMemberItem : MonoBehaviour 
{
	public UISprite background;

	public UILabel memberNameLabel;
	public UILabel memberCityLabel;
    public UILabel memberLastLoginTime;

    public Transform headIconScale;
    public UISprite headIconSprite;
    public UITexture headIconTexture;

	public UILabel roleLabel;

    public UISprite[] dynamicSprite;

	private FamilyMember familyMember;
	public FamilyMember FamilyMember
	{
		get
		{
			return familyMember;
		}

		set
		{
			// Callers must pass a non-null member, because the setter reads its fields
			// immediately.
			familyMember = value;
			memberNameLabel.text = familyMember.name;
			switch(familyMember.role)
			{
			case FamilyRole.Owner:
				roleLabel.color = Constant.ColorByteToFloat(243, 16, 43, 255);
				break;
			case FamilyRole.ViceOwner:
				roleLabel.color = Constant.ColorByteToFloat(104, 26, 116, 255);
				break;
			default:
				roleLabel.color = Constant.ColorByteToFloat(42, 147, 17, 255);
				break;
			}
			// The role's integer value is appended to the key, so each role value needs a matching
			// family_role_ entry.
			roleLabel.text = LocalizationTool.GetText("family_role_" + System.Convert.ToInt32(familyMember.role));
			memberCityLabel.text = City.GetCityLevelNameText(familyMember.cityLevel);

			// Roles other than Owner, ViceOwner and Member leave the background color as it was.
			if (familyMember.role == FamilyRole.Owner)
			{
				background.color = familyOwnerBgColor;
			}
			else if (familyMember.role == FamilyRole.ViceOwner)
			{
				background.color = familyEliteBgColor;
			}
			else if (familyMember.role == FamilyRole.Member)
			{
				background.color = familyMemberBgColor;
			}

            //更新玩家最后登录信息
            {
                // The local player's own row hides the login time.
                if(familyMember.uid != Player.UID)
                {
                    memberLastLoginTime.gameObject.SetActive(true);
                    System.DateTime dt = Constant.StampToDateTime(familyMember.lastLoginTime);
                    // The inner format gives month-day hour:minute with the day and minute
                    // zero-padded, for example 3-05 9:07. That string is then inserted into the
                    // localized template.
                    memberLastLoginTime.text = string.Format(LocalizationTool.GetText("last_login_time_"), string.Format("{0}-{1:00} {2}:{3:00}", dt.Month, dt.Day, dt.Hour, dt.Minute));
                }
                else
                {
                    memberLastLoginTime.gameObject.SetActive(false);
                }
            }

            //更新玩家头像
            UpdatePlayerHeadIcon();
		}
	}

	private Color familyOwnerBgColor = Constant.ColorByteToFloat(224, 159, 150, 255);
	private Color familyEliteBgColor = Constant.ColorByteToFloat(184, 171, 204, 255);
	private Color familyMemberBgColor = Constant.ColorByteToFloat(231, 192, 144, 255);

    private void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprite, null);
    }

    private void UpdatePlayerHeadIcon()
    {
        string headIconString = string.Empty;
        UIAtlas headiconAtlas = null;
        float headIconScaleValue = 1f;
        int sortIndex;
        HeadIconChoosingUI.TranslateHeadIconId(familyMember.headIcon,
                                               out headIconString,
                                               out headiconAtlas,
                                               out headIconScaleValue,
                                               out sortIndex);

        headIconScale.transform.localScale = new Vector3(headIconScaleValue, headIconScaleValue, 1f);

        // A null atlas means the id maps to a texture image rather than a sprite, so the sprite is
        // hidden and the texture is loaded. Otherwise the sprite is shown and sized to its pixel
        // dimensions.
        if (headiconAtlas == null)
        {
            headIconSprite.gameObject.SetActive(false);
            headIconTexture.gameObject.SetActive(true);
			
			Hero.LoadHeroImageScalable(headIconString, headIconTexture, true, 1f);
        }
        else
        {
            headIconSprite.gameObject.SetActive(true);
            headIconTexture.gameObject.SetActive(false);

            headIconSprite.atlas = headiconAtlas;
            headIconSprite.spriteName = headIconString;
            headIconSprite.MakePixelPerfect();
        }
    }
}
