using UnityEngine;

/// <summary>
/// A sprite tinted from one colour at its top to another at its bottom.
/// </summary>
public class UIGradientSprite : UISprite
{
	[SerializeField] Color topColor = Color.white;
	[SerializeField] Color bottomColor = Color.white;

	public Color TopColor
	{
		get { return topColor; }
		set { topColor = value; }
	}

	public Color BottomColor
	{
		get { return bottomColor; }
		set { bottomColor = value; }
	}
}
