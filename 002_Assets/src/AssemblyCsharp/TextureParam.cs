/// <summary>
/// Bundles a UI texture with an original-size flag and a scale factor.
/// </summary>
public class TextureParam
{
	public UITexture tex;
	public bool needOriginSize;
	public float scale;

	public TextureParam(UITexture _tex, bool _needOriginSize, float _scale)
	{
		tex = _tex;
		needOriginSize = _needOriginSize;
		scale = _scale;
	}
}
