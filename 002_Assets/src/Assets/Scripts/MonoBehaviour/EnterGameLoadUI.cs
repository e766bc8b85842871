/*
 * Drives the loading screen. Each frame it picks the label text for the current game phase and,
 * for phases whose progress can be counted, sets the slider from scene or asset counters. The
 * slider's change callback rewrites the label with a rounded percentage while local data is
 * copied, using the format table filled in Awake. Awake also publishes the component through the
 * static Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnterGameLoadUI : MonoBehaviour
{
    public UISprite[] sprites;
    public GameObject loadingPage;
    public GameObject oblelorLogo;
    public UIScrollView hillsScrollView;
    public UIScrollView treesScrollView;
    public UISlider slider;
    public UILabel loadingInfoLabel;
    public UITexture backgroundTexture;

    /// <summary>
    /// Set in Awake, so Instance returns null until this component has awoken.
    /// </summary>
    static EnterGameLoadUI instance;

    public static EnterGameLoadUI Instance
    {
        get { return EnterGameLoadUI.instance; }
    }

    /// <summary>
    /// Format strings looked up by key; some contain a {0} slot meant for a percentage. Only the
    /// copying_local_data entry is read in this class.
    /// </summary>
    private Dictionary<string, string> lockit4GameInit = new Dictionary<string, string>();

    void Awake()
    {
        instance = this;

        lockit4GameInit["init_game_scene"] = "正在加载游戏场景";
        lockit4GameInit["get_server_address"] = "正在进入游戏";
        lockit4GameInit["check_local_data_version"] = "检查本地数据版本";
        lockit4GameInit["copying_local_data"] = "首次解压约1分钟，请您稍作等待...{0}%";
        lockit4GameInit["local_data_copied"] = "加载完成";
        lockit4GameInit["check_server_data_version"] = "检查服务器数据版本";
        lockit4GameInit["downloading_server_data"] = "正在更新数据...{0}%";
        lockit4GameInit["verify_downloaded_server_data"] = "正在校验新数据…";
        lockit4GameInit["copying_server_data"] = "正在复制新数据…";
        lockit4GameInit["start_game"] = "精彩即将开始";
        lockit4GameInit["verify_server_data_failed"] = "校验服务器数据失败，尝试重新请求...{0}%";
        lockit4GameInit["sync_server_data_error"] = "更新服务器数据出错，请检查游戏版本";
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The key is built from the phase's integer value, e.g. a phase with value 3 gives
        // "loading_text_3".
        string key = string.Format("loading_text_{0}", (int)GameManager.Phase);

        string textValue = TextManager.GetText(key);
        // When no text exists for the phase, the frame ends here, so the slider is not updated
        // either.
        if (textValue != null)
        {
            this.loadingInfoLabel.text = textValue;
        }
        else
        {
            return;
        }

        switch (GameManager.Phase)
        {
            case GamePhase.InitGameScene:
                // Loaded plus merged scenes over their totals, e.g. (2 + 1) / (4 + 2) = 0.5;
                // multiplying by 1.0f makes this a float division instead of a truncating integer
                // one.
                this.slider.value = (SceneManager.CurrentLoadedSceneCount
                    + SceneManager.CurrentMergedSceneCount) * 1.0f / (SceneManager.TotalLoadedSceneCount + SceneManager.TotalMergedSceneCount);
                break;
            case GamePhase.GetServerAddress:
                break;
            case GamePhase.CheckLocalDataVersion:
                break;
            case GamePhase.CopyLocalData:
                this.slider.value = AssetManager.ASSETBUNDLE_COPIED_COUNT  * 1.0f / AssetManager.ASSETBUNDLE_TOTAL_COUNT;
                break;
            case GamePhase.UnzipLocalData:
                // Both operands are made float, so partial progress such as 3 of 8 gives 0.375
                // rather than 0.
                this.slider.value = (AssetManager.extractNumber * 1.0f) / (AssetManager.extractCount * 1.0f);
                break;
            case GamePhase.CheckSeverDataVersion:
                break;
            case GamePhase.DownloadServerData:
                break;
            case GamePhase.VerifyDownloadedData:
                break;
            default:
                break;
        }
    }

    public void SliderValueChanged()
    {
        // Converts the 0–1 slider value to a whole percent, e.g. 0.456 becomes 46.
        int percentage = Mathf.RoundToInt((this.slider.value * 100));
        // Only the local copy phase shows a percentage here; other phases keep the text set in
        // Update.
        if (GameManager.Phase == GamePhase.CopyLocalData)
        {
            this.loadingInfoLabel.text = string.Format(lockit4GameInit["copying_local_data"], percentage);
        }
    }
}
