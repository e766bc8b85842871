/*
 * One lazily created instance keeps a record for each atlas in atlasDict. The record stays there
 * after an unload, so loaded tells whether bundle and atlas are current. Provide registers or
 * updates the owner's Holder and starts a load while loaded is false. It then gives the sprites
 * whatever atlas is set now, which is null before the load callback, and runs onAtlasLoaded at
 * once, whether or not that callback has come. When the bundle arrives, Load's callback hands the
 * atlas to the sprites of every holder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Lends the dynamic atlases to the pages and prefabs that show them. The first holder of an atlas loads its
// bundle (ArtResManager); each holder's sprites get the atlas and its callback runs; the bundle is unloaded
// when no holder is left: a page lets go by CancelProvideAtlasForPage, a prefab when it is destroyed.
public class DynamicAtlasProvider
{
    /// <summary>
    /// Created on the first read of Instance and kept in this static field from then on.
    /// </summary>
    private static DynamicAtlasProvider instance;

    public static DynamicAtlasProvider Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DynamicAtlasProvider();
            }
            return instance;
        }
    }

    /// <summary>
    /// One owner's claim on an atlas; when the same owner asks again, its sprite array is replaced.
    /// </summary>
    private class Holder
    {
        public GameObject owner;
        public UISprite[] sprites;
    }

    private class DynamicAtlas
    {
        public string resPath;
        public AssetBundle bundle;
        public UIAtlas atlas;
        public bool loaded;
        public List<Holder> holders = new List<Holder>();
    }

    private Dictionary<DynamicAtlasEnum, DynamicAtlas> atlasDict = new Dictionary<DynamicAtlasEnum, DynamicAtlas>();

    public void ProvideAtlasForPage(DynamicAtlasEnum atlasEnum, GameObject page, UISprite[] sprites, Action onAtlasLoaded = null)
    {
        Provide(atlasEnum, page, sprites, onAtlasLoaded);
    }

    public void ProvideAtlasForPrefab(DynamicAtlasEnum atlasEnum, GameObject prefab, UISprite[] sprites, Action onAtlasLoaded = null)
    {
        Provide(atlasEnum, prefab, sprites, onAtlasLoaded);
    }

    public void CancelProvideAtlasForPage(DynamicAtlasEnum atlasEnum, GameObject page)
    {
        DynamicAtlas dynamicAtlas;
        // An atlas that was never provided has nothing to release.
        if (!atlasDict.TryGetValue(atlasEnum, out dynamicAtlas))
        {
            return;
        }

        Holder holder = FindHolder(dynamicAtlas, page);
        if (holder != null)
        {
            // The sprites are set to a null atlas before the holder is dropped, so they stop
            // pointing at an atlas that may be unloaded below.
            SetSpritesAtlas(holder.sprites, null);
            dynamicAtlas.holders.Remove(holder);
        }

        // Destroyed prefab owners are pruned here too, so the bundle is unloaded once the last
        // page lets go, even if prefabs died without cancelling.
        RemoveDestroyedHolders(dynamicAtlas);
        if (dynamicAtlas.holders.Count == 0)
        {
            Unload(dynamicAtlas);
        }
    }

    private void Provide(DynamicAtlasEnum atlasEnum, GameObject owner, UISprite[] sprites, Action onAtlasLoaded)
    {
        DynamicAtlas dynamicAtlas;
        if (!atlasDict.TryGetValue(atlasEnum, out dynamicAtlas))
        {
            dynamicAtlas = new DynamicAtlas();
            dynamicAtlas.resPath = GetResPath(atlasEnum);
            atlasDict.Add(atlasEnum, dynamicAtlas);
        }

        // Pruning before the lookup keeps a destroyed owner from counting as a holder.
        RemoveDestroyedHolders(dynamicAtlas);

        // FindHolder compares references, so the same owner asking again updates its entry instead
        // of adding a second one.
        Holder holder = FindHolder(dynamicAtlas, owner);
        if (holder == null)
        {
            holder = new Holder();
            holder.owner = owner;
            dynamicAtlas.holders.Add(holder);
        }
        holder.sprites = sprites;

        // Load runs whenever loaded is false, that is, before the first successful load callback
        // or after Unload.
        if (!dynamicAtlas.loaded)
        {
            Load(dynamicAtlas);
        }

        // Until the load callback has set the atlas, this gives the sprites null; the callback
        // fills them in later.
        SetSpritesAtlas(sprites, dynamicAtlas.atlas);

        if (onAtlasLoaded != null)
        {
            onAtlasLoaded();
        }
    }

    private void Load(DynamicAtlas dynamicAtlas)
    {
        // The atlas prefab inside the bundle is looked up by the bundle file's name without its
        // extension, e.g. a path ending in City.unity3d gives City.
        string atlasName = Path.GetFileNameWithoutExtension(dynamicAtlas.resPath);
        ArtResManager.LoadAtlasRes(dynamicAtlas.resPath, delegate(string error, string text, AssetBundle bundle)
        {
            if (bundle == null)
            {
                Debug.LogWarning("DynamicAtlasProvider : atlas bundle " + dynamicAtlas.resPath + " not loaded " + error);
                // not kept: a later request loads the bundle once it is there
                ArtResManager.UnloadAtlasRes(dynamicAtlas.resPath, null);
                return;
            }

            // If the bundle has no GameObject of that name, atlas stays null but loaded still
            // becomes true, so later requests do not load it again.
            GameObject atlasObject = bundle.Load(atlasName, typeof(GameObject)) as GameObject;
            dynamicAtlas.bundle = bundle;
            dynamicAtlas.atlas = atlasObject != null ? atlasObject.GetComponent<UIAtlas>() : null;
            dynamicAtlas.loaded = true;
            // Holders that asked while the bundle was loading get the atlas here.
            foreach (Holder holder in dynamicAtlas.holders)
            {
                SetSpritesAtlas(holder.sprites, dynamicAtlas.atlas);
            }
        });
    }

    private void Unload(DynamicAtlas dynamicAtlas)
    {
        ArtResManager.UnloadAtlasRes(dynamicAtlas.resPath, dynamicAtlas.bundle, true);
        // With these fields reset, the next Provide loads the bundle again from the start.
        dynamicAtlas.bundle = null;
        dynamicAtlas.atlas = null;
        dynamicAtlas.loaded = false;
    }

    private static Holder FindHolder(DynamicAtlas dynamicAtlas, GameObject owner)
    {
        foreach (Holder holder in dynamicAtlas.holders)
        {
            // Reference comparison, so a destroyed owner still matches itself.
            if (ReferenceEquals(holder.owner, owner))
            {
                return holder;
            }
        }
        return null;
    }

    // Destroyed prefabs no longer hold their atlas.
    private static void RemoveDestroyedHolders(DynamicAtlas dynamicAtlas)
    {
        // Unity's == reports a destroyed object as null while ReferenceEquals does not, so both
        // tests together pick owners that were set and have since been destroyed. Owners that were
        // null from the start are left in place.
        dynamicAtlas.holders.RemoveAll(holder => !ReferenceEquals(holder.owner, null) && holder.owner == null);
    }

    private static void SetSpritesAtlas(UISprite[] sprites, UIAtlas atlas)
    {
        // A null sprite array is allowed and simply skipped.
        if (sprites == null)
        {
            return;
        }
        foreach (UISprite sprite in sprites)
        {
            if (sprite != null)
            {
                sprite.atlas = atlas;
            }
        }
    }

    private static string GetResPath(DynamicAtlasEnum atlasEnum)
    {
        switch (atlasEnum)
        {
            case DynamicAtlasEnum.City:
                return ArtResManager.City_Res_Path;
            case DynamicAtlasEnum.WorldMap:
                return ArtResManager.World_Map_Res_Path;
            case DynamicAtlasEnum.Building:
                return ArtResManager.Building_Res_Path;
            case DynamicAtlasEnum.LessUsed:
                return ArtResManager.LessUsed_Res_Path;
            case DynamicAtlasEnum.Family:
                return ArtResManager.Family_Res_Path;
            case DynamicAtlasEnum.AttackCity:
                return ArtResManager.AttackCity_Res_Path;
            // Portral and any value not listed above fall to this branch.
            default:
                return ArtResManager.Portral_Res_Path;
        }
    }
}
