using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.Tool;

/// <summary>
/// Loads the scene of each screen additively, merges their roots into the UI root, then inits the game system.
/// </summary>
public class SceneManager
{
    // The screens' scenes, as GameSystem.LoadScenes lists them.
    static readonly string[] SCENES = new string[]
    {
        "ActivityUIScene",
        "ArmyGroupUIScene",
        "ArmyInfoUIScene",
        "ArmyTrainingUIScene",
        "ArmyTrainChoosingUIScene",
        "ArmyAcademyUIScene",
        "AttackCityUIScene",
        "BattleUIScene",
        "BuildingUIScene",
        "CityDetailUIScene",
        "CityLevelUpUIScene",
        "CityUIScene",
        "ExclusiveShopUIScene",
        "GiftBagUIScene",
        "TaskUIScene",
        "HeroChoosingUIScene",
        "HeroDetailUIScene",
        "HeroUIScene",
        "HeadIconChoosingUIScene",
        "HeroTrainingUIScene",
        "HeroGroupUIScene",
        "MailUIScene",
        "MainUIScene",
        "MarketUIScene",
        "PlayerInfoUIScene",
        "PopulationUIScene",
        "PortralUIScene",
        "PreBattleScene",
        "RankingUIScene",
        "RechargeActivityUIScene",
        "RechargeActivity2UIScene",
        "RechargeUIScene",
        "SecretShopUIScene",
        "TournamentUIScene",
        "VassalsUIScene",
        "VipUIScene",
        "WorkshopUIScene",
        "WorldChatUIScene",
    };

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
        get { return SCENES.Length; }
    }

    public static int TotalMergedSceneCount
    {
        get { return SCENES.Length; }
    }

    public void LoadScenes()
    {
        if (loading || sceneMerged)
        {
            return;
        }
        loading = true;
        GameManager.Phase = GamePhase.InitGameScene;
        CoroutineTool.DoCoroutine(LoadAndMergeScenes(), null);
    }

    IEnumerator LoadAndMergeScenes()
    {
        List<GameObject> sceneRoots = new List<GameObject>(SCENES.Length);
        foreach (string scene in SCENES)
        {
            Application.LoadLevelAdditive(scene);
            // an additive scene is in at the end of the frame
            yield return null;
            GameObject sceneRoot = GameObject.Find(scene);
            if (sceneRoot != null)
            {
                sceneRoots.Add(sceneRoot);
            }
            else
            {
                Debug.LogError("SceneManager: the scene " + scene + " was not loaded");
            }
            currentLoadedSceneCount++;
        }

        // each screen's Start has registered it with UISystem by now
        Transform uiRoot = UISystem.Instance.uiRoot.transform;
        foreach (GameObject sceneRoot in sceneRoots)
        {
            sceneRoot.transform.parent = uiRoot;
            currentMergedSceneCount++;
        }

        GameSystem.Instance.Init();

        sceneMerged = true;
        loading = false;
        if (Event_ScenesMergeFinish != null)
        {
            Event_ScenesMergeFinish();
        }
    }
}
