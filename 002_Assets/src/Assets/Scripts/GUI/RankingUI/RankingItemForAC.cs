/*
 * Renders one row of a ranking built from ACRankingData, with the same flow as the general ranking
 * row but for player entries only. Assigning ACRankingData stores the record and redraws through
 * UpdateAll. UpdateAll sets the rank badge, the name and the nkill value, then calls UpdateIcon.
 * Awake must run first, because it records the icon base scale that Scale uses and the start
 * positions that UpdateAll restores.
 */
using UnityEngine;

public class RankingItemForAC :  MonoBehaviour
{
	public UILabel rankingLabel;
	public UISprite rankingBackgroundTop;
	public UISprite rankingBackgroundNormal;
	/// <summary>
	/// Medals for ranks 1 to 3, indexed by ranking minus one.
	/// </summary>
	public UISprite[] rankingTopSprites = new UISprite[3];
	public UISprite playerIconSprite;
	public UITexture playerIconTexture;
	public UILabel playerNameLabel;
	public UILabel contentNameLabel;
	public UILabel contentValueLabel;
	public GameObject contentObj;
	public GameObject playerObj;
	public GameObject rankingObj;
	public Transform iconScale;
	
	private ACRankingData acRankingData;
	private float scale;
	private Vector3 contentStartPosition;
	private Vector3 playerStartPosition;

	/// <summary>
	/// Assigning redraws the row immediately; null hides the content, player and ranking objects.
	/// </summary>
	public ACRankingData ACRankingData
    {
		get
		{
			return acRankingData;
		}
		
		set
		{
			acRankingData = value;
			UpdateAll();
		}
    }

	/// <summary>
	/// The setter multiplies the Awake base scale by the given factor; the getter returns the
	/// resulting absolute x scale.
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
	
	void Awake()
	{
		scale = iconScale.localScale.x;
		contentStartPosition = contentObj.transform.localPosition;
		playerStartPosition = playerObj.transform.localPosition;
	}
	
	void UpdateAll()
	{
		if(acRankingData == null)
		{
			contentObj.SetActive(false);
			playerObj.SetActive(false);
			rankingObj.SetActive(false);
			return;
		}
		contentObj.SetActive(true);
		playerObj.SetActive(true);		
		rankingObj.SetActive(true);
		
		// Above 3 shows the number on the normal background. Ranks 1 to 3 show a medal on the top
		// background. Zero or below shows neither number nor medal.
		if(acRankingData.ranking > 3)
		{
			rankingLabel.gameObject.SetActive(true);
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
			}
			rankingLabel.text = acRankingData.ranking.ToString();
			this.rankingBackgroundNormal.gameObject.SetActive(true);
			this.rankingBackgroundTop.gameObject.SetActive(false);
		}
		else if(acRankingData.ranking > 0)
		{
			rankingLabel.gameObject.SetActive(false);
			
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
			}
			// Ranking 1 enables rankingTopSprites[0], ranking 3 enables rankingTopSprites[2].
			rankingTopSprites[acRankingData.ranking-1].gameObject.SetActive(true);
			
			this.rankingBackgroundNormal.gameObject.SetActive(false);
			this.rankingBackgroundTop.gameObject.SetActive(true);
		}
		else
		{
			rankingLabel.gameObject.SetActive(false);
			for(int i = 0; i < rankingTopSprites.Length; i++)
			{
				rankingTopSprites[i].gameObject.SetActive(false);
			}
			this.rankingBackgroundNormal.gameObject.SetActive(false);
			this.rankingBackgroundTop.gameObject.SetActive(true);
		}
		
		// Both content labels are always shown here. Only the value label gets text, so the name
		// label keeps whatever text it already holds.
		this.contentNameLabel.gameObject.SetActive(true);
		this.contentValueLabel.gameObject.SetActive(true);
			
		playerNameLabel.text = acRankingData.playerName;
		contentValueLabel.text = acRankingData.nkill.ToString();
		
		UpdateIcon();
		
		// Positions are reset on every redraw.
		contentObj.transform.localPosition = contentStartPosition;
		playerObj.transform.localPosition = playerStartPosition;
		
	}
	
	/// <summary>
	/// Opens the player info panel in mine mode for the local player's own row and in rankInfo mode
	/// otherwise. Does nothing without data.
	/// </summary>
	public void OpenPlayerInfo()
	{
		if(this.ACRankingData != null)
		{
			if(acRankingData.playerId != Player.UID)
				UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.rankInfo, acRankingData.playerId, PKType.FromRank);
			else
				UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, acRankingData.playerId, PKType.FromRank);
		}
	}
	
	void UpdateIcon()
	{
		playerIconSprite.gameObject.SetActive(true);
		playerIconTexture.gameObject.SetActive(true);
		int iconAtlasIndex;
		string iconSpriteName;
		UIAtlas iconAtlas;
		float iconScale;
		HeadIconChoosingUI.TranslateHeadIconId(acRankingData.playerIcon, out iconSpriteName, out iconAtlas, out iconScale,out iconAtlasIndex);
		Scale = iconScale;
		// Atlas index 2 or a missing atlas loads the icon into the texture. Otherwise the atlas
		// sprite is used, so only one of the two stays visible.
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
}
