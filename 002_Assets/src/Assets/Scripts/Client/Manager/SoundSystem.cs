/*
 * Loads every music and effect clip from Resources in Awake and plays them through player
 * components assigned in the inspector. Each music track has its own player, and starting one
 * track stops a chosen set of the others. Effects are looked up by sfxClipName and sent to either
 * the UI or the battle batch player. Mute and volume settings are applied by looping over two
 * lists built in Awake, one of music players and one of effect players. Start restores the mute
 * flags from PlayerProfile. The pause and resume paths mute everything and later restore either
 * the saved profile values or a snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundSystem : MonoBehaviour
{
    public AudioListener audioListener;

    /// <summary>
    /// Music tracks are started and stopped through separate players; Awake collects all seven into
    /// bgmPlayerList.
    /// </summary>
    public BaseSoundPlayer bgmBattleLosePlayer;
    public BaseSoundPlayer bgmBattlePlayer;
    public BaseSoundPlayer bgmBattleWinPlayer;
    public BaseSoundPlayer bgmMainPlayer;
    public BaseSoundPlayer bgmPrebattlePlayer;
    public BaseSoundPlayer bgmAttackCityWarPlayer;
    public BaseSoundPlayer bgmLoginPlayer;

    /// <summary>
    /// PlayUISFX and PlayBattleSFX play through these players with PlaySoundInBatch; Awake puts all
    /// four into sfxPlayerList.
    /// </summary>
    public BatchSoundPlayer sfxBattlePlayer;
    public BatchSoundPlayer sfxUIPlayer;

    public BatchSoundPlayer attachPlayer;
    public BatchSoundPlayer npcPlayer;

    /// <summary>
    /// Loaded once in Awake; a missing resource leaves its field null, because Resources.Load then
    /// returns null and the as cast keeps it.
    /// </summary>
    AudioClip bgmBattleLoseClip;
    AudioClip bgmBattleClip;
    AudioClip bgmBattleWinClip;
    AudioClip bgmMainClip;
    /// <summary>
    /// Alternate main theme with no player of its own; PlayBgmMain and ContinueAnotherMainBGM
    /// choose between it and bgmMainClip on bgmMainPlayer.
    /// </summary>
    AudioClip bgmMain2Clip;
    AudioClip bgmPrebattleClip;
    AudioClip bgmAttackCityWarClip;
    AudioClip bgmLoginClip;

    /// <summary>
    /// Effect clips can be reached by name only through sfxAudioClipDict, which Awake fills from
    /// these fields.
    /// </summary>
    AudioClip sfx_button_press;
    AudioClip sfx_number_change;
    AudioClip sfx_resource_collect;
    AudioClip sfx_laohuji_roll;
    AudioClip sfx_tax_1;
    AudioClip sfx_tax_2;
    AudioClip sfx_building;
    AudioClip sfx_worker_confirm;
    AudioClip sfx_soldier_confirm;
    AudioClip sfx_levelup_city;
    AudioClip sfx_levelup;
    AudioClip sfx_levelup_hero;
    AudioClip sfx_battle1_1;
    AudioClip sfx_battle1_2;
    AudioClip sfx_battle1_3;
    AudioClip sfx_gain_hero;
    AudioClip sfx_gain_resource;
    AudioClip sfx_gain_nothing;
    AudioClip sfx_skill_fire;
    AudioClip sfx_skill_lightning;
    AudioClip sfx_skill_wave;
    AudioClip sfx_skill_rock;
    AudioClip sfx_tiger_machine;
    AudioClip sfx_score_rise;
    AudioClip sfx_page_1;
    AudioClip sfx_page_2;
    AudioClip sfx_page_3;
    AudioClip sfx_drop_1;
    AudioClip sfx_card_appearing_1;
    AudioClip sfx_card_appearing_2;


    /// <summary>
    /// The volume setters dereference every entry, so every inspector slot added here must be
    /// assigned; muting goes through the null-checked SetPlayerMute.
    /// </summary>
    private List<BaseSoundPlayer> bgmPlayerList = new List<BaseSoundPlayer>();
    private List<BatchSoundPlayer> sfxPlayerList = new List<BatchSoundPlayer>();

    /// <summary>
    /// True between OnSoundPause and the first OnSoundResume after it.
    /// </summary>
    private bool mIsPaused = false;

    /// <summary>
    /// Snapshot of SoundMute taken by OnSoundPause; the public property itself is backed by
    /// soundMute, not by this field.
    /// </summary>
    private bool mIsSoundMute = true;
    /// <summary>
    /// Stores the flag and pushes it to every effect player; the getter returns the stored flag,
    /// not the players' current Mute values.
    /// </summary>
    public bool SoundMute {
        get{ return soundMute; }
        set{
            soundMute = value;
            for (int i = 0; i < sfxPlayerList.Count; i++) {
                SetPlayerMute(sfxPlayerList[i], value);
            }
        }
    }
    private float soundVolume = 1f;
    /// <summary>
    /// The value is passed to each effect player as given, with no clamping.
    /// </summary>
    public float SoundVolume {
        get{ return soundVolume; }
        set{
            soundVolume = value;
            for(int i=0; i < sfxPlayerList.Count; i++)
            {
                sfxPlayerList[i].Volume = value;
            }
        }
    }



    /// <summary>
    /// Snapshot of MusicMute taken by OnSoundPause; the property itself is backed by musicMute.
    /// </summary>
    private bool mIsMusicMute = true;
    /// <summary>
    /// Stores the flag and pushes it to every music player in bgmPlayerList.
    /// </summary>
    public bool MusicMute
    {    
        get
        {
            return musicMute;
        }
        set
        {
            musicMute = value;
            for(int i = 0; i < bgmPlayerList.Count; i++)
                SetPlayerMute(bgmPlayerList[i], value);
        }
    }
    private float musicVolume = 1f;
    /// <summary>
    /// The value is passed to each music player as given, with no clamping.
    /// </summary>
    public float MusicVolume {
        get{ return musicVolume; }
        set{
            musicVolume = value;
            for(int i=0; i < bgmPlayerList.Count; i++) {
                bgmPlayerList[i].Volume = value;
            }
        }
    }

    /// <summary>
    /// These backing flags start false, but Start overwrites both from PlayerProfile.
    /// </summary>
    private bool soundMute = false;
    private bool musicMute = false;

    /// <summary>
    /// Assigned near the end of Awake, so it stays null until the clips, dictionaries and lists are
    /// built.
    /// </summary>
    private static SoundSystem instance;
    public static SoundSystem Instance
    {
        get{
            return instance;
        }
    }
    

    /// <summary>
    /// Maps effect names to clips; PlayUISFX, StopUISFX and PlayBattleSFX ignore any name missing
    /// from it.
    /// </summary>
    private Dictionary<sfxClipName, AudioClip> sfxAudioClipDict = new Dictionary<sfxClipName, AudioClip>();
    /// <summary>
    /// Maps tutorial step indices to NPC clip names; several indices may share one clip.
    /// </summary>
    private Dictionary<int, npcClipName> npcSpeakIndexToClipNameDict = new Dictionary<int, npcClipName>();

    /// <summary>
    /// Order: load the clips, fill both dictionaries, build the player lists, then set instance and
    /// make the Android call last, so both happen after all setup.
    /// </summary>
    void Awake()
    {
        bgmBattleLoseClip = Resources.Load("Sound/bgm/bgm_battle_lose") as AudioClip;
        bgmBattleWinClip = Resources.Load("Sound/bgm/bgm_battle_win") as AudioClip;
        bgmBattleClip = Resources.Load("Sound/bgm/bgm_battle") as AudioClip;
        bgmPrebattleClip = Resources.Load("Sound/bgm/bgm_prebattle") as AudioClip;
        bgmMainClip = Resources.Load("Sound/bgm/bgm_main") as AudioClip;
        bgmMain2Clip = Resources.Load("Sound/bgm/bgm_main2") as AudioClip;
        bgmAttackCityWarClip = Resources.Load("Sound/bgm/bgm_attack_city_war") as AudioClip;
        bgmLoginClip = Resources.Load("Sound/bgm/bgm_login") as AudioClip;

        sfx_button_press= Resources.Load("Sound/sfx/sfx_button_press") as AudioClip;
        sfx_number_change= Resources.Load("Sound/sfx/sfx_number_change") as AudioClip;
        sfx_resource_collect= Resources.Load("Sound/sfx/sfx_resource_collect") as AudioClip;
        sfx_laohuji_roll= Resources.Load("Sound/sfx/sfx_laohuji_roll") as AudioClip;
        sfx_tax_1= Resources.Load("Sound/sfx/sfx_tax_1") as AudioClip;
        sfx_tax_2= Resources.Load("Sound/sfx/sfx_tax_2") as AudioClip;
        sfx_building= Resources.Load("Sound/sfx/sfx_building") as AudioClip;
        sfx_worker_confirm= Resources.Load("Sound/sfx/sfx_worker_confirm") as AudioClip;
        sfx_soldier_confirm= Resources.Load("Sound/sfx/sfx_soldier_confirm") as AudioClip;
        sfx_levelup_city= Resources.Load("Sound/sfx/sfx_levelup_city") as AudioClip;
        sfx_levelup= Resources.Load("Sound/sfx/sfx_levelup") as AudioClip;
        sfx_levelup_hero= Resources.Load("Sound/sfx/sfx_levelup_hero") as AudioClip;
        sfx_battle1_1= Resources.Load("Sound/sfx/sfx_battle1_1") as AudioClip;
        sfx_battle1_2= Resources.Load("Sound/sfx/sfx_battle1_2") as AudioClip;
        sfx_battle1_3= Resources.Load("Sound/sfx/sfx_battle1_3") as AudioClip;
        sfx_gain_hero= Resources.Load("Sound/sfx/sfx_gain_hero") as AudioClip;
        sfx_gain_resource= Resources.Load("Sound/sfx/sfx_gain_resource") as AudioClip;
        sfx_gain_nothing= Resources.Load("Sound/sfx/sfx_gain_nothing") as AudioClip;
        sfx_skill_fire = Resources.Load("Sound/sfx/sfx_skill_fire") as AudioClip;
        sfx_skill_lightning = Resources.Load("Sound/sfx/sfx_skill_lightning") as AudioClip;
        sfx_skill_wave = Resources.Load("Sound/sfx/sfx_skill_wave") as AudioClip;
        sfx_skill_rock = Resources.Load("Sound/sfx/sfx_skill_rock") as AudioClip;
        sfx_tiger_machine = Resources.Load("Sound/sfx/sfx_tiger_machine") as AudioClip;
        sfx_score_rise = Resources.Load("Sound/sfx/sfx_score_rise") as AudioClip;
        sfx_page_1 = Resources.Load("Sound/sfx/sfx_page_1") as AudioClip;
        sfx_page_2 = Resources.Load("Sound/sfx/sfx_page_2") as AudioClip;
        sfx_page_3 = Resources.Load("Sound/sfx/sfx_page_3") as AudioClip;
        sfx_drop_1 = Resources.Load("Sound/sfx/sfx_drop_1") as AudioClip;
        sfx_card_appearing_1 = Resources.Load("Sound/sfx/sfx_card_appearing_1") as AudioClip;
        sfx_card_appearing_2 = Resources.Load("Sound/sfx/sfx_card_appearing_2") as AudioClip;


        // Dictionary.Add throws on a repeated key, so every sfxClipName listed here must be
        // different, and each one is.
        sfxAudioClipDict.Add(sfxClipName.sfx_button_press,sfx_button_press);
        sfxAudioClipDict.Add(sfxClipName.sfx_number_change,sfx_number_change);
        sfxAudioClipDict.Add(sfxClipName.sfx_resource_collect,sfx_resource_collect);
        sfxAudioClipDict.Add(sfxClipName.sfx_laohuji_roll,sfx_laohuji_roll);
        sfxAudioClipDict.Add(sfxClipName.sfx_tax_1,sfx_tax_1);
        sfxAudioClipDict.Add(sfxClipName.sfx_tax_2,sfx_tax_2);
        sfxAudioClipDict.Add(sfxClipName.sfx_building,sfx_building);
        sfxAudioClipDict.Add(sfxClipName.sfx_worker_confirm,sfx_worker_confirm);
        sfxAudioClipDict.Add(sfxClipName.sfx_soldier_confirm,sfx_soldier_confirm);
        sfxAudioClipDict.Add(sfxClipName.sfx_levelup_city,sfx_levelup_city);
        sfxAudioClipDict.Add(sfxClipName.sfx_levelup,sfx_levelup);
        sfxAudioClipDict.Add(sfxClipName.sfx_levelup_hero,sfx_levelup_hero);
        sfxAudioClipDict.Add(sfxClipName.sfx_battle1_1,sfx_battle1_1);
        sfxAudioClipDict.Add(sfxClipName.sfx_battle1_2,sfx_battle1_2);
        sfxAudioClipDict.Add(sfxClipName.sfx_battle1_3,sfx_battle1_3);
        sfxAudioClipDict.Add(sfxClipName.sfx_gain_hero,sfx_gain_hero);
        sfxAudioClipDict.Add(sfxClipName.sfx_gain_resource,sfx_gain_resource);
        sfxAudioClipDict.Add(sfxClipName.sfx_gain_nothing,sfx_gain_nothing);
        sfxAudioClipDict.Add(sfxClipName.sfx_skill_fire,sfx_skill_fire);
        sfxAudioClipDict.Add(sfxClipName.sfx_skill_lightning,sfx_skill_lightning);
        sfxAudioClipDict.Add(sfxClipName.sfx_skill_wave,sfx_skill_wave);
        sfxAudioClipDict.Add(sfxClipName.sfx_skill_rock,sfx_skill_rock);
        sfxAudioClipDict.Add(sfxClipName.sfx_tiger_machine,sfx_tiger_machine);
        sfxAudioClipDict.Add(sfxClipName.sfx_score_rise,sfx_score_rise);
        sfxAudioClipDict.Add(sfxClipName.sfx_page_1,sfx_page_1);
        sfxAudioClipDict.Add(sfxClipName.sfx_page_2,sfx_page_2);
        sfxAudioClipDict.Add(sfxClipName.sfx_page_3,sfx_page_3);
        sfxAudioClipDict.Add(sfxClipName.sfx_drop_1,sfx_drop_1);
        sfxAudioClipDict.Add(sfxClipName.sfx_card_appearing_1,sfx_card_appearing_1);
        sfxAudioClipDict.Add(sfxClipName.sfx_card_appearing_2,sfx_card_appearing_2);

        // Keys are TutorialManager constants plus one computed key, Index_SaveDispatchWorker + 1.
        // Add throws ArgumentException if any two are equal, which would abort the rest of Awake,
        // including the assignment of instance.
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_WelcomePlayer,npcClipName.sound_npc_xiaochan_1);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_SaveDispatchWorker,npcClipName.sound_npc_xiaochan_3);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_GotoMyCity,npcClipName.sound_npc_xiaochan_4);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_EnterName,npcClipName.sound_npc_xiaochan_5);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_UpgradeCity,npcClipName.sound_npc_xiaochan_6);
        // UpgradeCity and UpgradeCityAgain share one clip, and so do EnemyArrive and RobberAppear.
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_UpgradeCityAgain,npcClipName.sound_npc_xiaochan_6);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_SaveDispatchWorker + 1,npcClipName.sound_npc_xiaochan_7);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_EnemyArrive,npcClipName.sound_npc_xiaochan_9);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_RobberAppear,npcClipName.sound_npc_xiaochan_9);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_CaoCaoCome,npcClipName.sound_npc_caocao);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_LiuBeiCome,npcClipName.sound_npc_liubei);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_SunJianCome,npcClipName.sound_npc_sunjian);
        npcSpeakIndexToClipNameDict.Add(TutorialManager.Index_EnterBattle,npcClipName.sound_npc_zhangjiao);



        bgmPlayerList.Add(bgmBattleLosePlayer);
        bgmPlayerList.Add(bgmBattlePlayer);
        bgmPlayerList.Add(bgmBattleWinPlayer);
        bgmPlayerList.Add(bgmMainPlayer);
        bgmPlayerList.Add(bgmPrebattlePlayer);
        bgmPlayerList.Add(bgmAttackCityWarPlayer);
        bgmPlayerList.Add(bgmLoginPlayer);

        sfxPlayerList.Add(sfxUIPlayer);
        sfxPlayerList.Add(sfxBattlePlayer);
        sfxPlayerList.Add(attachPlayer);
        sfxPlayerList.Add(npcPlayer);

        instance = this;
        
        AndroidInterfaces.CallSoundSystemInitfinish();
        
    }

    // Use this for initialization
    void Start()
    {
        Init();

        // Start runs after every Awake, so the lists are complete. Assigning through the
        // properties rather than the fields pushes the saved flags onto the players.
        MusicMute = PlayerProfile.LoadMusicMute();
        SoundMute = PlayerProfile.LoadSoundMute();
    }
	
	public void Init()
	{
	}

    public void PlayBgmMain()
    {
        if (!bgmMainPlayer.IsPlaying)
        {
            // Results of RandomTool.Int(10) above 4 pick bgm_main and the rest pick bgm_main2. A
            // track is only started when the player is idle, so calling this again while main
            // music is playing keeps the current track.
            int rand = GOLib.Tool.RandomTool.Int(10);
            if(rand > 4)
            {
                bgmMainPlayer.PlaySound(bgmMainClip, false, true);
            }
            else
            {
                bgmMainPlayer.PlaySound(bgmMain2Clip, false, true);
            }
        }

        // Removing before adding keeps exactly one ContinueAnotherMainBGM subscription no matter
        // how often this is called; when a track ends, the handler picks a new random one.
        bgmMainPlayer.OnFinished -= ContinueAnotherMainBGM;
        bgmMainPlayer.OnFinished += ContinueAnotherMainBGM;
        // Stops the attack, battle, prebattle and login music, but not the win or lose tracks.
        StopBgmAttackCityWar();
        StopBgmBattle();
        StopBgmPrebattle();
        StopBgmLogin();
    }

    /// <summary>
    /// Makes the same random choice as PlayBgmMain but without the idle check; whichPlayer is
    /// ignored and bgmMainPlayer is always used.
    /// </summary>
    void ContinueAnotherMainBGM(BaseSoundPlayer whichPlayer)
    {
        int rand = GOLib.Tool.RandomTool.Int(10);
        if(rand > 4)
        {
            bgmMainPlayer.PlaySound(bgmMainClip, false, true);
        }
        else
        {
            bgmMainPlayer.PlaySound(bgmMain2Clip, false, true);
        }
    }

    public void StopBgmMain()
    {
        // Unsubscribing first means no later OnFinished from this player can restart main music.
        bgmMainPlayer.OnFinished -= ContinueAnotherMainBGM;
        bgmMainPlayer.StopSound(true);
    }

    /// <summary>
    /// Starts its own track first, then stops the main, battle, prebattle and login music.
    /// </summary>
    public void PlayBgmAttackCityWar()
    {
        bgmAttackCityWarPlayer.PlaySound(bgmAttackCityWarClip, true, true);
        StopBgmMain();
        StopBgmBattle();
        StopBgmPrebattle();
        StopBgmLogin();
    }
    
    public void StopBgmAttackCityWar()
    {
        bgmAttackCityWarPlayer.StopSound(true);
    }
    
    /// <summary>
    /// Battle music leaves login music alone; only the main, attack and prebattle tracks are
    /// stopped.
    /// </summary>
    public void PlayBgmBattle()
    {
        bgmBattlePlayer.PlaySound(bgmBattleClip, true, true);

        StopBgmMain();
        StopBgmAttackCityWar();
        StopBgmPrebattle();
    }

    public void StopBgmBattle()
    {
        bgmBattlePlayer.StopSound(true);
    }

    /// <summary>
    /// FadeIn is passed on as the third PlaySound argument. This stops the same tracks as
    /// PlayBgmBattle, except that battle music is stopped here in place of prebattle, and login
    /// music is left playing.
    /// </summary>
    public void PlayBgmPrebattle(bool FadeIn = false)
    {
        bgmPrebattlePlayer.PlaySound(bgmPrebattleClip, true, FadeIn);
        StopBgmMain();
        StopBgmAttackCityWar();
        StopBgmBattle();
    }

    public void StopBgmPrebattle()
    {
        bgmPrebattlePlayer.StopSound(true);
    }

    /// <summary>
    /// The win and lose tracks stop nothing else, so whatever else is playing keeps playing.
    /// </summary>
    public void PlayBgmBattleWin()
    {
        bgmBattleWinPlayer.PlaySound(bgmBattleWinClip, false, false);
    }

    public void PlayBgmBattleLose()
    {
        bgmBattleLosePlayer.PlaySound(bgmBattleLoseClip, false, false);
    }

    /// <summary>
    /// Login music stops no other track.
    /// </summary>
    public void PlayBgmLogin()
    {
        bgmLoginPlayer.PlaySound(bgmLoginClip, true, false);  
    }

    public void StopBgmLogin()
    {
        bgmLoginPlayer.StopSound(true);
    }

    /// <summary>
    /// Must be run as a coroutine, because calling it alone only creates the iterator. Negative
    /// delays are clamped, so -1 waits 0 seconds before PlayBgmBattleLose.
    /// </summary>
    public IEnumerator PlayBgmBattleLoseDelay(float delay)
    {
        if (delay < 0f)
            delay = 0f;

        yield return new WaitForSeconds(delay);
        PlayBgmBattleLose();
    }

    /// <summary>
    /// Clamps negative delays the same way as the lose variant, then plays the win track.
    /// </summary>
    public IEnumerator PlayBgmBattleWinDelay(float delay)
    {
        if (delay < 0f)
            delay = 0f;
        
        yield return new WaitForSeconds(delay);
        PlayBgmBattleWin();
    }


    /// <summary>
    /// Plays through sfxUIPlayer in batch mode; a name that is not in the dictionary is ignored
    /// without any message.
    /// </summary>
    public void PlayUISFX(sfxClipName whichClip)
    {
        if (sfxAudioClipDict.ContainsKey(whichClip))
        {
            sfxUIPlayer.PlaySoundInBatch(sfxAudioClipDict[whichClip], false, false);
        }
    }

    /// <summary>
    /// Stops only that clip on sfxUIPlayer, by passing the clip to StopSound.
    /// </summary>
    public void StopUISFX(sfxClipName whichClip)
    {
        if (sfxAudioClipDict.ContainsKey(whichClip))
        {
            sfxUIPlayer.StopSound(sfxAudioClipDict[whichClip]);
        }
    }

    /// <summary>
    /// Uses sfxBattlePlayer, which is also in sfxPlayerList, so battle effects follow the same mute
    /// and volume settings as UI effects.
    /// </summary>
    public void PlayBattleSFX(sfxClipName whichClip)
    {
        if (sfxAudioClipDict.ContainsKey(whichClip))
        {
            sfxBattlePlayer.PlaySoundInBatch(sfxAudioClipDict[whichClip], false, false);
        }
    }

    public void PlayNPCSound(npcClipName whichClip)
    {
    }

    /// <summary>
    /// Turns a tutorial index into its clip name and forwards it to the enum overload; an unknown
    /// index does nothing.
    /// </summary>
    public void PlayNPCSound(int index)
    {
        if (npcSpeakIndexToClipNameDict.ContainsKey(index))
        {
            PlayNPCSound(npcSpeakIndexToClipNameDict[index]);
        }
    }

    /// <summary>
    /// Sets both mute properties to true without touching PlayerProfile, so Resume restores the
    /// saved preferences rather than the values in place before Pause.
    /// </summary>
    public void Pause()
    {
        MusicMute = true;
        SoundMute = true;
    }

    public void Resume()
    {
        MusicMute = PlayerProfile.LoadMusicMute();
        SoundMute = PlayerProfile.LoadSoundMute();
    }

    /// <summary>
    /// The null check lets an unassigned inspector slot be skipped when muting.
    /// </summary>
    void SetPlayerMute(BaseSoundPlayer player, bool mute)
    {
        if (player != null){
            player.Mute = mute;
        }
    }
    
    void SetPlayerMute(BatchSoundPlayer player, bool mute)
    {
        if (player != null){
            player.Mute = mute;
        }
    }

    /// <summary>
    /// Saves the current flags before muting so OnSoundResume can restore them; the string argument
    /// is not read.
    /// </summary>
    void OnSoundPause(string a)
    {
        mIsMusicMute = MusicMute;
        mIsSoundMute = SoundMute;

        MusicMute = true;
        SoundMute = true;
        mIsPaused = true;
    }

    /// <summary>
    /// Restores only while a pause is pending, so a resume with no earlier pause leaves the
    /// settings unchanged. It restores the snapshot, unlike Resume, which reloads from
    /// PlayerProfile.
    /// </summary>
    void OnSoundResume(string a)
    {
        if(mIsPaused)
        {
            MusicMute = mIsMusicMute;
            SoundMute = mIsSoundMute;

            mIsPaused = false;
        }
    }
}
