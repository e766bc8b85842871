using UnityEngine;

// A page that loads its own atlas from an asset bundle and sets it on its sprites.
public interface IDynamicUIRes
{
    AssetBundle AssetBundle { get; set; }

    UISprite[] Sprites { get; }

    /// <summary>
    /// The default false is filled in at each call site, so callers keep the old value until
    /// rebuilt.
    /// </summary>
    void LoadAtlas(bool justLoad = false);

    void UnLoadAtlas();

    void SetSpriteAtlas(UIAtlas atlas);
}
