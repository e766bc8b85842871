// Stand-in for NGUI's widgets: UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, the art they name
// (UIAtlas, UIFont, UISpriteData), UIDrawCall's clipping modes and NGUIMath's bounds. They draw nothing;
// each keeps what is set on it so a screen can be read back. The kept values are serialized fields, so
// Instantiate copies them.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate
	{
		OnUpdate,
		OnStart,
	}

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	// NGUI looks for the panel again here; the stand-in keeps no such link.
	public void ParentHasChanged() { }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		BottomLeft = 6,
		Bottom,
	}

	[SerializeField] Color colorValue = Color.white;
	[SerializeField] int widthValue = 100;
	[SerializeField] int heightValue = 100;
	[SerializeField] int depthValue;

	public Color color { get { return colorValue; } set { colorValue = value; } }

	public override float alpha
	{
		get { return colorValue.a; }
		set { colorValue.a = value; }
	}

	public int width { get { return widthValue; } set { widthValue = Mathf.Max(value, 2); } }

	public int height { get { return heightValue; } set { heightValue = Mathf.Max(value, 2); } }

	public int depth { get { return depthValue; } set { depthValue = value; } }

	// The widget's rectangle in its own space (centred on its position): x0, y0, x1, y1.
	internal Vector4 LocalRect() { return new Vector4(-widthValue * 0.5f, -heightValue * 0.5f, widthValue * 0.5f, heightValue * 0.5f); }

	// Sizes the widget to its art; plain widgets have none.
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Outline,
		Outline8,
	}

	[SerializeField] string textValue = "";
	[SerializeField] int fontSizeValue = 16;
	[SerializeField] Effect effectStyleValue;
	[SerializeField] Color effectColorValue = Color.black;
	[SerializeField] Color gradientTopValue = Color.white;
	[SerializeField] Color gradientBottomValue = new Color(0.7f, 0.7f, 0.7f);

	public string text { get { return textValue; } set { textValue = value ?? ""; } }

	public int fontSize { get { return fontSizeValue; } set { fontSizeValue = value; } }

	public Effect effectStyle { get { return effectStyleValue; } set { effectStyleValue = value; } }

	public Color effectColor { get { return effectColorValue; } set { effectColorValue = value; } }

	public Color gradientTop { get { return gradientTopValue; } set { gradientTopValue = value; } }

	public Color gradientBottom { get { return gradientBottomValue; } set { gradientBottomValue = value; } }

	// The size of the printed text: each character a font size wide, each line a font size high.
	public Vector2 printedSize
	{
		get
		{
			if (textValue.Length == 0)
				return Vector2.zero;
			string[] lines = textValue.Split('\n');
			return new Vector2(lines.Max(l => l.Length) * fontSizeValue, lines.Length * fontSizeValue);
		}
	}

	// No glyphs are laid out: the text's first [url=...] link is the one under any position.
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Match m = Regex.Match(textValue, @"\[url=([^\]]*)\]");
		return m.Success ? m.Groups[1].Value : null;
	}
}

public class UISprite : UIWidget
{
	[SerializeField, HideInInspector] UIAtlas atlasValue;
	[SerializeField] string spriteNameValue;
	[SerializeField] float fillAmountValue = 1f;
	[SerializeField] Vector4 drawRegionValue = new Vector4(0f, 0f, 1f, 1f);

	public UIAtlas atlas { get { return atlasValue; } set { atlasValue = value; } }

	public string spriteName { get { return spriteNameValue; } set { spriteNameValue = value; } }

	public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }

	public Vector4 drawRegion { get { return drawRegionValue; } set { drawRegionValue = value; } }

	// The sprite's entry in its atlas. A placeholder atlas (no sprite list) holds every named sprite,
	// at the widget's size.
	public UISpriteData GetAtlasSprite()
	{
		UIAtlas a = atlasValue;
		while (a != null && a.replacement != null && a.replacement != a)
			a = a.replacement;
		if (a != null && a.spriteList.Count > 0)
			return a.spriteList.FirstOrDefault(s => s.name == spriteNameValue);
		if (string.IsNullOrEmpty(spriteNameValue))
			return null;
		return new UISpriteData { name = spriteNameValue, width = width, height = height };
	}

	public override void MakePixelPerfect()
	{
		UISpriteData sprite = GetAtlasSprite();
		if (sprite == null)
			return;
		width = sprite.width;
		height = sprite.height;
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture textureValue;
	[SerializeField] Material materialValue;
	[SerializeField] Shader shaderValue;
	[SerializeField] Rect uvRectValue = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return textureValue != null ? textureValue : materialValue != null ? materialValue.mainTexture : null; }
		set { textureValue = value; }
	}

	public Material material { get { return materialValue; } set { materialValue = value; } }

	public Shader shader
	{
		get { return shaderValue != null ? shaderValue : materialValue != null ? materialValue.shader : null; }
		set { shaderValue = value; }
	}

	public Rect uvRect { get { return uvRectValue; } set { uvRectValue = value; } }

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null)
			return;
		width = tex.width;
		height = tex.height;
	}
}

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	// Runs when the clip offset changes (the panel is scrolled).
	public OnClippingMoved onClipMove;

	[SerializeField] float alphaValue = 1f;
	[SerializeField] int depthValue;
	[SerializeField] UIDrawCall.Clipping clippingValue = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 clipRegionValue = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 clipOffsetValue;

	public override float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }

	public int depth { get { return depthValue; } set { depthValue = value; } }

	public UIDrawCall.Clipping clipping { get { return clippingValue; } set { clippingValue = value; } }

	// Clip rectangle: centre x, y and size z, w in the panel's space.
	public Vector4 baseClipRegion { get { return clipRegionValue; } set { clipRegionValue = value; } }

	public Vector2 clipOffset
	{
		get { return clipOffsetValue; }
		set
		{
			if (clipOffsetValue == value)
				return;
			clipOffsetValue = value;
			if (onClipMove != null)
				onClipMove(this);
		}
	}

	// The clip rectangle moved by the clip offset; an unclipped panel covers the screen.
	public Vector4 finalClipRegion
	{
		get
		{
			if (clippingValue == UIDrawCall.Clipping.None)
				return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(clipRegionValue.x + clipOffsetValue.x, clipRegionValue.y + clipOffsetValue.y, clipRegionValue.z, clipRegionValue.w);
		}
	}

	// The clip rectangle's corners in world space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
			return new[]
			{
				transform.TransformPoint(x0, y0, 0f),
				transform.TransformPoint(x0, y1, 0f),
				transform.TransformPoint(x1, y1, 0f),
				transform.TransformPoint(x1, y0, 0f),
			};
		}
	}

	// A rectangle from its bottom-left corner and size.
	public void SetRect(float x, float y, float width, float height)
	{
		clipRegionValue = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
	}

	// Redrawing requests: nothing is drawn.
	public void Invalidate(bool includeChildren) { }

	public void Refresh() { }

	public void SetDirty() { }
}

public static class UIDrawCall
{
	public enum Clipping
	{
		None = 0,
		SoftClip = 3,
	}
}

// A sprite's entry in an atlas.
public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

// Placeholder art: an atlas keeps its sprite list, material and replacement; it holds no texture.
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	[SerializeField] Material materialValue;
	[SerializeField, HideInInspector] UIAtlas replacementValue;

	public Material spriteMaterial
	{
		get { return materialValue ?? (materialValue = new Material((Shader)null)); }
		set { materialValue = value; }
	}

	public UIAtlas replacement { get { return replacementValue; } set { replacementValue = value; } }
}

// Placeholder art: a font keeps its replacement; it holds no glyphs.
public class UIFont : MonoBehaviour
{
	[SerializeField, HideInInspector] UIFont replacementValue;

	public UIFont replacement { get { return replacementValue; } set { replacementValue = value; } }
}

public static class NGUIMath
{
	// The box around the widgets under a transform, in that transform's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(considerInactive);
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		var min = new Vector3(float.MaxValue, float.MaxValue, 0f);
		var max = new Vector3(float.MinValue, float.MinValue, 0f);
		foreach (UIWidget w in widgets)
		{
			Vector4 r = w.LocalRect();
			foreach (Vector3 corner in new[] { new Vector3(r.x, r.y, 0f), new Vector3(r.z, r.w, 0f) })
			{
				Vector3 p = trans.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f);
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f);
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
