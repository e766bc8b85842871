/*
 * Displays one recharge ranking entry as a localized rank-and-name line plus a localized total,
 * after Start attaches a dynamic atlas to its sprites; SetContent fills both labels and stores the
 * rank that RoundId returns.
 */
using UnityEngine;

public class RechargeActivityRankItem : MonoBehaviour {

	public UISprite[] dynamicSprites;
	public UILabel rankNameLabel;
	public UILabel rechargeCountLabel;
	
	private int rank;
		
	public int RoundId{
		get{
			return rank;
		}
		set{
			rank = value;
		}	
	}
	public void Awake()
	{
		
	}
	
	public void Start()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.AttackCity, gameObject, dynamicSprites);
	}
	
	public void SetContent(int _rank, string name, int totalRMB)
	{
		rank = _rank;
		rankNameLabel.text = string.Format(TextManager.GetText("rich_rank_and_name"), rank, name);
		rechargeCountLabel.text = string.Format(TextManager.GetText("rich_rank_total_rmb"), totalRMB);
	}
}
