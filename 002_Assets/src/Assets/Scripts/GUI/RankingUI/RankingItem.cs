/*
 * Renders one row of a ranking list from a RankingData record. Assigning RankingData stores the
 * record and redraws the whole row through UpdateAll, which in turn calls UpdateIcon. A
 * ReankingType of 0 is drawn as a player row and 1 as a family row. The type decides which medal
 * sprites are used, which labels show, where the icon comes from and what OpenPlayerInfo opens.
 * Awake records the icon's base scale and the start positions of the content and player objects,
 * so it must run before the first assignment; Scale multiplies that base, and UpdateAll restores
 * those positions for player rows.
 */
using UnityEngine;

public class RankingItem :  MonoBehaviour
{
	public UILabel rankingLabel;
	public UILabel rankingNotDemandLabel;
	public UILabel rankingNoFamily;
	public UISprite rankingBackgroundTop;
	public UISprite rankingBackgroundNormal;
	/// <summary>
	/// Medals for ranks 1 to 3, indexed by ranking minus one. UpdateAll loops to
	/// rankingTopSprites.Length and uses the same index into rankingFamilyTopSprites, so both
	/// arrays need at least that many entries.
	/// </summary>
	public UISprite[] rankingTopSprites = new UISprite[3];
	public UISprite[] rankingFamilyTopSprites = new UISprite[3];
	public UILabel rankingChangeUpLabel;
	public UILabel rankingChangeDownLabel;
	public UILabel rankingChangeNoLabel;
	public UILabel rankingChangeNewLabel;
	public UISprite rankingChangeUpSprite;
	public UISprite rankingChangeDownSprite;
	public UISprite playerIconSprite;
	public UITexture playerIconTexture;
	public UILabel playerNameLabel;
	public FamilyIconContent familyIconContent;
	public UILabel contentNameLabel;
	public UILabel contentValueLabel;
	public GameObject contentObj;
	public GameObject playerObj;
	public GameObject rankingObj;
	public Transform iconScale;
	
	/// <summary>
	/// Written only through the RankingData property; null hides the content, player and ranking
	/// objects.
	/// </summary>
	private RankingData rankingData;
	/// <summary>
	/// Base icon scale read in Awake. The Scale setter multiplies against this value, not the
	/// current scale, so repeated assignments do not compound.
	/// </summary>
	private float scale;
	private Vector3 contentStartPosition;
	private Vector3 playerStartPosition;

	/// <summary>
	/// The setter redraws at once. Changing fields of the held record does not redraw the row until
	/// the property is assigned again.
	/// </summary>
	public RankingData RankingData
    {
		get
		{
			return rankingData;
		}
		
		set
		{
			rankingData = value;
			UpdateAll();
		}
    }

	/// <summary>
	/// The getter returns the absolute x scale, while the setter takes a factor. Setting 1.5 on a
	/// base of 0.8 stores 1.2, and reading back gives 1.2, not 1.5.
	/// </summary>
	public float Scale { 
		get {
			return iconScale.localScale.x;
		}
		set {
			float s = scale * value;
			iconScale.localScale = new Vector3(s,s,s);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Captures the layout baselines before any data arrives; both UpdateAll and the Scale setter
	/// read them.
	/// </summary>
	void Awake()
	{
		scale = iconScale.localScale.x;
		contentStartPosition = contentObj.transform.localPosition;
		playerStartPosition = playerObj.transform.localPosition;
	}
	
	/// <summary>
	/// Redraws in fixed stages: visibility, rank badge, rank-change indicator, name and content
	/// labels, icon, then position reset.
	/// </summary>
	void UpdateAll()
	{
		if(rankingData == null)
		{
			contentObj.SetActive(false);
			playerObj.SetActive(false);
			rankingObj.SetActive(false);
			return;
		}
		contentObj.SetActive(true);
		playerObj.SetActive(true);		
		rankingObj.SetActive(true);
		
		if(rankingNotDemandLabel != null)
		{
			rankingNotDemandLabel.gameObject.SetActive(false);
		}
		
		// Ranks above 3 show the number on the normal background. Ranks 1 to 3 show a medal on the
		// top background. Zero or below counts as unranked. For example, ranking 2 on a player row
		// turns on only rankingTopSprites[1].
		if(rankingData.ranking > 3)
		{
			rankingLabel.gameObject.SetActive(true);
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
				rankingFamilyTopSprites[i].gameObject.SetActive(false);
			}
			rankingLabel.text = rankingData.ranking.ToString();
			this.rankingBackgroundNormal.gameObject.SetActive(true);
			this.rankingBackgroundTop.gameObject.SetActive(false);
		}
		else if(rankingData.ranking > 0)
		{
			rankingLabel.gameObject.SetActive(false);
			
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
				rankingFamilyTopSprites[i].gameObject.SetActive(false);
			}
			// Type 0 uses the player medals; any other type uses the family medals.
			if(this.RankingData.ReankingType == 0)
			{
				rankingTopSprites[rankingData.ranking-1].gameObject.SetActive(true);
			}
			else
			{
				rankingFamilyTopSprites[rankingData.ranking-1].gameObject.SetActive(true);
			}
			
			this.rankingBackgroundNormal.gameObject.SetActive(false);
			this.rankingBackgroundTop.gameObject.SetActive(true);
		}
		else
		{
			rankingLabel.gameObject.SetActive(false);
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
				rankingFamilyTopSprites[i].gameObject.SetActive(false);
			}
			// Unranked player rows show the localized waiting text. Unranked family rows leave
			// that label hidden and show only the top background.
			if(rankingData.ReankingType == 0 && rankingNotDemandLabel!=null)
			{
				rankingNotDemandLabel.gameObject.SetActive(true);
				rankingNotDemandLabel.text = LocalizationTool.GetText("wait_for_summary");
			}
			this.rankingBackgroundNormal.gameObject.SetActive(false);
			this.rankingBackgroundTop.gameObject.SetActive(true);
		}
		
		// isNew takes precedence over rankingChange. A new ranked entry shows only the New label,
		// and a new unranked entry shows no change indicator at all.
		if(rankingData.isNew)
		{
			if(rankingData.ranking > 0)
			{
				this.rankingChangeDownLabel.gameObject.SetActive(false);
				this.rankingChangeDownSprite.gameObject.SetActive(false);
				this.rankingChangeUpLabel.gameObject.SetActive(false);
				this.rankingChangeUpSprite.gameObject.SetActive(false);
				this.rankingChangeNoLabel.gameObject.SetActive(false);
				this.rankingChangeNewLabel.gameObject.SetActive(true);
			}
			else
			{
				this.rankingChangeDownLabel.gameObject.SetActive(false);
				this.rankingChangeDownSprite.gameObject.SetActive(false);
				this.rankingChangeUpLabel.gameObject.SetActive(false);
				this.rankingChangeUpSprite.gameObject.SetActive(false);
				this.rankingChangeNoLabel.gameObject.SetActive(false);
				this.rankingChangeNewLabel.gameObject.SetActive(false);
				
			}
		}
		else if(rankingData.rankingChange > 0)
		{
			this.rankingChangeDownLabel.gameObject.SetActive(false);
			this.rankingChangeDownSprite.gameObject.SetActive(false);
			this.rankingChangeUpLabel.gameObject.SetActive(true);
			this.rankingChangeUpSprite.gameObject.SetActive(true);
			this.rankingChangeNoLabel.gameObject.SetActive(false);
			this.rankingChangeNewLabel.gameObject.SetActive(false);
			this.rankingChangeUpLabel.text = this.RankingData.rankingChange.ToString();
		}
		else if(rankingData.rankingChange < 0)
		{
			this.rankingChangeDownLabel.gameObject.SetActive(true);
			this.rankingChangeDownSprite.gameObject.SetActive(true);
			this.rankingChangeUpLabel.gameObject.SetActive(false);
			this.rankingChangeUpSprite.gameObject.SetActive(false);
			this.rankingChangeNoLabel.gameObject.SetActive(false);
			this.rankingChangeNewLabel.gameObject.SetActive(false);
			// The change is negated so a drop prints as a positive count beside the down sprite: a
			// rankingChange of -4 shows 4.
			this.rankingChangeDownLabel.text = (-this.RankingData.rankingChange).ToString();
		}
		else
		{
			this.rankingChangeDownLabel.gameObject.SetActive(false);
			this.rankingChangeDownSprite.gameObject.SetActive(false);
			this.rankingChangeUpLabel.gameObject.SetActive(false);
			this.rankingChangeUpSprite.gameObject.SetActive(false);
			this.rankingChangeNoLabel.gameObject.SetActive(true);
			this.rankingChangeNewLabel.gameObject.SetActive(false);
		}
		
		// Hidden first so the not-in-family text appears only through the branch below.
		if(rankingNoFamily != null)
			rankingNoFamily.gameObject.SetActive(false);
			
		// A family row with an empty name hides the content labels and clears the name. It then
		// shows the localized not-in-family text, if that label exists.
		if(rankingData.ReankingType == 1 && string.IsNullOrEmpty(rankingData.playerName))
		{
			this.contentNameLabel.gameObject.SetActive(false);
			this.contentValueLabel.gameObject.SetActive(false);
			playerNameLabel.text = string.Empty;
			if(rankingNoFamily != null)
			{
				rankingNoFamily.gameObject.SetActive(true);
				rankingNoFamily.text = LocalizationTool.GetText("you_are_not_in_family");
			}
		}
		else if (rankingData.ReankingType == 0 && rankingData.cityLevel<3)
		{
			this.contentNameLabel.gameObject.SetActive(false);
			this.contentValueLabel.gameObject.SetActive(false);
			playerNameLabel.text = rankingData.playerName;
		}
		else
		{
			this.contentNameLabel.gameObject.SetActive(true);
			this.contentValueLabel.gameObject.SetActive(true);
			// Rows outside the top three give the content labels a fixed RGBA colour; top-three
			// rows, which sit on the top background, use white.
			if(rankingData.ranking > 3 )
			{
				contentNameLabel.color = Constant.ColorByteToFloat(141,104,29,255);
				contentValueLabel.color = Constant.ColorByteToFloat(141,104,29,255);
			}
			else
			{
				contentNameLabel.color = Color.white; 
				contentValueLabel.color = Color.white;
			}
			playerNameLabel.text = rankingData.playerName;
		}
		
		// Content text is written on every path, including the branches above that hid the labels.
		contentNameLabel.text = rankingData.ContentName;
		// A negative contentValue shows the question-mark placeholder; zero still prints as 0.
		if(rankingData.contentValue >= 0 )
			contentValueLabel.text = rankingData.contentValue.ToString();
		else
			contentValueLabel.text = "???";
		
		UpdateIcon();
		
		if(this.RankingData.ReankingType == 1)
		{
		}
		else
		{
			// Player rows snap back to the positions captured in Awake; family rows keep their
			// current positions.
			contentObj.transform.localPosition = contentStartPosition;
			playerObj.transform.localPosition = playerStartPosition;
		}
	}
	
	/// <summary>
	/// Click handler. For type 0 it opens the player info panel, in mine mode when the row's id
	/// equals Player.UID and rankInfo mode otherwise. For type 1 it opens family info, passing
	/// playerId as the family id. Null data does nothing.
	/// </summary>
	public void OpenPlayerInfo()
	{
		if(this.RankingData != null && this.RankingData.ReankingType == 0)
		{
			if(rankingData.playerId != Player.UID)
				UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.rankInfo, rankingData.playerId, PKType.FromRank);
			else
				UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, rankingData.playerId, PKType.FromRank);
		}
		else if(this.RankingData != null && this.RankingData.ReankingType == 1)
		{
			UISystem.Instance.playerInfoUI.EnterMeWithFamilyId(rankingData.playerId);
		}
	}
	
	/// <summary>
	/// Called only from UpdateAll, after rankingData has been checked for null.
	/// </summary>
	void UpdateIcon()
	{
		if(this.RankingData.ReankingType == 0)
		{
			playerIconSprite.gameObject.SetActive(true);
			playerIconTexture.gameObject.SetActive(true);
			this.familyIconContent.gameObject.SetActive(false);	
			int iconAtlasIndex;
			string iconSpriteName;
			UIAtlas iconAtlas;
			float iconScale;
			// Resolves the icon id into a sprite name, atlas, scale factor and atlas index. The
			// factor goes through Scale, so it applies relative to the Awake baseline.
			HeadIconChoosingUI.TranslateHeadIconId(rankingData.playerIcon, out iconSpriteName, out iconAtlas, out iconScale,out iconAtlasIndex);
			Scale = iconScale;
			// Atlas index 2 or a missing atlas loads the image into the texture instead of using
			// an atlas sprite. Afterwards only one of sprite and texture stays active.
			if(iconAtlasIndex == 2 || iconAtlas == null)
			{
				playerIconSprite.gameObject.SetActive(false);
				playerIconTexture.gameObject.SetActive(true);
				Hero.LoadHeroImageScalable(iconSpriteName, playerIconTexture,true, 1f);
				
			}
			else
			{
				playerIconSprite.gameObject.SetActive(true);
				playerIconTexture.gameObject.SetActive(false);
				playerIconSprite.atlas = iconAtlas;
				playerIconSprite.spriteName = iconSpriteName;
				playerIconSprite.MakePixelPerfect();
			}
		}
		else
		{
			playerIconSprite.gameObject.SetActive(false);
			playerIconTexture.gameObject.SetActive(false);
			// The family icon shows only when the family has a name, which matches the
			// not-in-family branch in UpdateAll.
			if(!string.IsNullOrEmpty(rankingData.playerName))
			{
				this.familyIconContent.gameObject.SetActive(true);	
				this.familyIconContent.Reset(this.RankingData.playerIcon,this.RankingData.outlineId,this.RankingData.iconString);		
			}
			else
			{
				this.familyIconContent.gameObject.SetActive(false);	
			}
		}
	}
}
