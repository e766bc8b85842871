/*
 * SceneManager is a lazily created singleton that starts GameSystem's scene loading once. On the
 * next frame it gathers every distinct root transform holding a BaseUI, other than the UI root's
 * own, and reparents each root under the UI root. After that it inits GameSystem and raises
 * Event_ScenesMergeFinish. The static counters and SceneMerged let others follow progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.Tool;

/// <summary>
/// Loads the screens' scenes (GameSystem's list), merges their roots into the UI root, then inits the game system.
/// </summary>
public class SceneManager
{
    static SceneManager instance;

    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneManager();
            }
            return instance;
        }
    }

    public System.Action Event_ScenesMergeFinish;

    static bool sceneMerged = false;
    static int currentLoadedSceneCount = 0;
    static int currentMergedSceneCount = 0;
    static int totalSceneCount = 0;

    bool loading = false;

    public static bool SceneMerged
    {
        get { return sceneMerged; }
    }

    public static int CurrentLoadedSceneCount
    {
        get { return currentLoadedSceneCount; }
    }

    public static int CurrentMergedSceneCount
    {
        get { return currentMergedSceneCount; }
    }

    public static int TotalLoadedSceneCount
    {
        get { return totalSceneCount; }
    }

    public static int TotalMergedSceneCount
    {
        get { return totalSceneCount; }
    }

    public void LoadScenes()
    {
        // loading blocks a second call during the one-frame wait, and the static sceneMerged means
        // a finished merge is never run again.
        if (loading || sceneMerged)
        {
            return;
        }
        loading = true;
        GameManager.Phase = GamePhase.InitGameScene;
        // the screens' scenes come in at the end of this frame
        GameSystem.Instance.LoadScenes();
        CoroutineTool.DoCoroutine(MergeScenes(), null);
    }

    IEnumerator MergeScenes()
    {
        yield return null;
        // each screen's Start has registered it with UISystem by now
        Transform uiRoot = UISystem.Instance.uiRoot.transform;
        List<Transform> sceneRoots = new List<Transform>();
        foreach (BaseUI ui in Object.FindObjectsOfType(typeof(BaseUI)))
        {
            Transform root = ui.transform.root;
            // Several screens can share one scene root, so roots are deduplicated; two scenes
            // holding 3 and 2 screens give 2 roots.
            if (root != uiRoot.root && !sceneRoots.Contains(root))
            {
                sceneRoots.Add(root);
            }
        }
        // Loading is counted only after the scenes are in, so the loaded count and the total are
        // set together from the root count, and both total properties report that same number.
        totalSceneCount = currentLoadedSceneCount = sceneRoots.Count;
        foreach (Transform sceneRoot in sceneRoots)
        {
            sceneRoot.parent = uiRoot;
            currentMergedSceneCount++;
        }

        // GameSystem.Init runs only once every scene root sits under the UI root.
        GameSystem.Instance.Init();

        sceneMerged = true;
        loading = false;
        if (Event_ScenesMergeFinish != null)
        {
            Event_ScenesMergeFinish();
        }
    }
}
