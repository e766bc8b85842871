/*
 * Pools glow effects for resource icons, keyed by each icon's root transform.
 * CheckIfNeedResourceFX decides for each icon: a resource found in GameSystem.Resources, with data
 * and a Quality of at least 4, gets an effect, and anything else has its effect returned to the
 * pool. Effects in use live in usedFXDict. Returned ones are deactivated and stacked for reuse,
 * and new ones are instantiated from a prefab that is loaded once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a glow effect on the icons of the best-quality resources, and recycles it when the icon shows something else.
/// </summary>
public class ResourceFXManager
{
    private const int FX_MIN_QUALITY = 4;
    private const string FX_PREFAB_PATH = "FX/fx_resource_quality";

    private static GameObject fxPrefab;
    private static Dictionary<Transform, GameObject> usedFXDict = new Dictionary<Transform, GameObject>();
    private static Stack<GameObject> freeFXStack = new Stack<GameObject>();

    public static void CheckIfNeedResourceFX(ResourceId whichId, Transform iconRoot)
    {
        if (iconRoot == null) { return; }

        Resource resource;
        if (GameSystem.Resources.TryGetValue(whichId, out resource)
            && resource.ResourceData != null
            && resource.ResourceData.Quality >= FX_MIN_QUALITY)
        {
            AddResourceFX(iconRoot);
        }
        else
        {
            RecycleResourceFX(iconRoot);
        }
    }

    public static void RecycleResourceFX(Transform iconRoot)
    {
        GameObject fx;
        if (iconRoot == null || !usedFXDict.TryGetValue(iconRoot, out fx)) { return; }

        usedFXDict.Remove(iconRoot);
        if (fx != null)
        {
            fx.SetActive(false);
            freeFXStack.Push(fx);
        }
    }

    private static void AddResourceFX(Transform iconRoot)
    {
        GameObject fx;
        // An entry whose effect was destroyed along with its icon compares equal to null in Unity,
        // so it falls through and is replaced.
        if (usedFXDict.TryGetValue(iconRoot, out fx) && fx != null) { return; }

        fx = null;
        // Pooled effects that were destroyed after recycling read as null and are dropped.
        while (fx == null && freeFXStack.Count > 0)
        {
            fx = freeFXStack.Pop();
        }

        if (fx == null)
        {
            if (fxPrefab == null)
            {
                fxPrefab = Resources.Load(FX_PREFAB_PATH) as GameObject;
            }
            fx = NGUITools.AddChild(iconRoot.gameObject, fxPrefab);
        }
        else
        {
            fx.transform.parent = iconRoot;
        }

        fx.transform.localPosition = Vector3.zero;
        fx.transform.localScale = Vector3.one;
        fx.SetActive(true);
        usedFXDict[iconRoot] = fx;
    }
}
