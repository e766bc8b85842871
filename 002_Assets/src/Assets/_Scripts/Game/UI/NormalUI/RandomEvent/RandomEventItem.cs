/*
 * Fills one result card from a RandomEvent. Assigning the RandomEvent property first resets the
 * shared visuals. A switch on the event type then decides which of the hero texture, resource
 * sprite or hero-soul icon is shown, sets its sprite or colours, and writes a localized sentence
 * picked at random from numbered variants. The setter also records the sound for the event, and
 * OnEnable plays it, so the property must be set before the object is enabled for the sound to
 * match. The ShopDiscount case also changes market state on the city UI.
 */
using SLGSanGuo.DataClass;
using GOLib.Tool;
using UnityEngine;

public class RandomEventItem : MonoBehaviour
{
    public UITexture heroTexture;
    public UILabel heroNameLabel;
    public UISprite resourceSprite;
    public UILabel eventLabel;
    public LevelUpVFX heroLevelUpVFX;
    public HeroSoulIconItem heroSoulIconItem;

    private RandomEvent randomEvent;
    /// <summary>
    /// Sound chosen by the RandomEvent setter and played by OnEnable; it stays nothing for any type
    /// whose case does not set it, such as FindHeroSoul, so those cards play no sound.
    /// </summary>
    private sfxClipName sfxClipName;

    public RandomEvent RandomEvent
    {
        get { return randomEvent; }
        set
        {
            randomEvent = value;

            // Each assignment starts from a reset state: the level-up effect and the soul icon are
            // hidden here, and only the FindHeroSoul case turns the soul icon back on.
            heroLevelUpVFX.gameObject.SetActive(false);
            heroSoulIconItem.gameObject.SetActive(false);

            sfxClipName = sfxClipName.nothing;

            // The resource sprite's parent defaults to double scale; only the Nothing case and
            // GetTask with an existing task put it back to 1, so every other type that shows the
            // sprite draws it at 2x.
            resourceSprite.transform.parent.localScale = Vector3.one * 2;

            switch (randomEvent.type)
            {
                case RandomEventType.FindResource:
                case RandomEventType.FindDoubleResource:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // MakePixelPerfect resizes the sprite to the native size of the newly
                        // named sprite, so it has to come after the name is set, as in every case
                        // below.
                        resourceSprite.spriteName = randomEvent.resource.SpriteNameText;
                        resourceSprite.MakePixelPerfect();

                        // Resource names are looked up by numeric id; for example, a resource
                        // whose Id casts to 3 reads the key resource_name_3.
                        string resourceName = LocalizationTool.GetText(string.Format("resource_name_{0}", (int)randomEvent.resource.Id));
                        if (randomEvent.type == RandomEventType.FindResource)
                        {
                            // Each event type has several interchangeable sentences; a random
                            // index from 1 up to that type's max constant picks one, e.g. index 2
                            // reads event_resource_get_2. The template gets the resource name as
                            // {0} and the gained amount as {1}.
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_RESOURCE_GET_MAX_NUMBER);
                            eventLabel.text = string.Format(
                            LocalizationTool.GetText(string.Format("event_resource_get_{0}", eventIndex)),
                            resourceName, randomEvent.itemAddCount);
                        }
                        else
                        {
                            // Double finds use their own key family and variant count, with the
                            // same two arguments.
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_RESOURCE_GET2_MAX_NUMBER);
                            eventLabel.text = string.Format(
                            LocalizationTool.GetText(string.Format("event_resource_get_double_{0}", eventIndex)),
                            resourceName, randomEvent.itemAddCount);
                        }

                        break;
                    }
                case RandomEventType.FindHero:
                    {
                        // The hero card shows the hero texture and hides the resource sprite.
                        sfxClipName = sfxClipName.sfx_gain_hero;

                        heroTexture.gameObject.SetActive(true);
                        resourceSprite.gameObject.SetActive(false);

                        ArtResManager.LoadHeroImage(randomEvent.hero.SpriteNameText, heroTexture, false);


                        // The hero's quality picks both the label's effect colour and its text
                        // colour. Qualities 1 to 4 each have their own pair, and any other value
                        // falls back to white for both.
                        switch (randomEvent.hero.HeroData.Quality)
                        {
                            case 4:
                                heroNameLabel.effectColor = (new Color(0.98431f, 1f, 0f, 1f));
                                heroNameLabel.color = (new Color(1f, 0.643137f, 0f, 1f));
                                break;
                            case 3:
                                heroNameLabel.effectColor = (new Color(1f, 0.2431f, 0.8549f, 1f));
                                heroNameLabel.color = (new Color(0.43137f, 0.027451f, 0.611765f, 1f));
                                break;
                            case 2:
                                heroNameLabel.effectColor = (new Color(0.22745f, 0.615686f, 1f, 1f));
                                heroNameLabel.color = (new Color(1f, 1f, 1f, 1f));
                                break;
                            case 1:
                                heroNameLabel.effectColor = (new Color(0.03926f, 0.55294f, 0.043137f, 1f));
                                heroNameLabel.color = (new Color(1f, 1f, 1f, 1f));
                                break;
                            default:
                                heroNameLabel.effectColor = (new Color(1f, 1f, 1f, 1f));
                                heroNameLabel.color = (new Color(1f, 1f, 1f, 1f));
                                break;
                        }

                        // The label gets the short name, while the sentences below are formatted
                        // with NameText.
                        heroNameLabel.text = randomEvent.hero.NameSimpleText;

                        // heroState chooses the sentence family: 0 uses event_hero_own with no
                        // arguments, 1 uses event_hero_get with the hero name, and any other value
                        // uses event_hero_upgrade with the hero name.
                        if (randomEvent.heroState == 0)
                        {
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_HERO_OWN_MAX_NUMBER);
                            eventLabel.text = LocalizationTool.GetText(string.Format("event_hero_own_{0}", eventIndex));
                        }
                        else if (randomEvent.heroState == 1)
                        {
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_HERO_GET_MAX_NUMBER);
                            // The get template receives an empty string as its second argument, so
                            // a {1} placeholder in it renders as nothing.
                            eventLabel.text = string.Format(
                            LocalizationTool.GetText(string.Format("event_hero_get_{0}", eventIndex)),
                            randomEvent.hero.NameText, string.Empty);
                        }
                        else
                        {
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_HERO_UPGRADE_MAX_NUMBER);
                            eventLabel.text = string.Format(
                            LocalizationTool.GetText(string.Format("event_hero_upgrade_{0}", eventIndex)),
                            randomEvent.hero.NameText);
                        }

                        break;
                    }
                case RandomEventType.FindHeroSoul:
                    {
                        // Only this case shows the soul icon, and both other visuals are hidden.
                        // No sound is chosen, so sfxClipName keeps the nothing set above.
                        heroSoulIconItem.gameObject.SetActive(true);
                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(false);

                        HeroSoul heroSoul = randomEvent.heroSoul;

                        // The icon is refreshed from the id of the soul's hero, not from the soul
                        // itself.
                        heroSoulIconItem.RefreshHeroSoulIcon(heroSoul.Hero.Id);

                        // The template receives the soul's name as {0} and the amount gained as
                        // {1}.
                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_HERO_SOUL_GET_MAX_NUMBER);
                        eventLabel.text = string.Format(
                            LocalizationTool.GetText(string.Format("event_herosoul_get_{0}", eventIndex)),
                            heroSoul.NameText, randomEvent.itemAddCount);
                    }
                    break;
                case RandomEventType.FindRobber:
                    {
                        sfxClipName = sfxClipName.sfx_gain_nothing;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // Fixed event icons are named resource_ followed by the ResourceId number,
                        // the same naming the tiger machine uses for its event nodes.
                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.Robber);
                        resourceSprite.MakePixelPerfect();

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_ROBBER_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_bandit_{0}", eventIndex));
                        break;
                    }
                case RandomEventType.Nothing:
                    {
                        sfxClipName = sfxClipName.sfx_gain_nothing;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // Nothing uses its own sprite and is the one fixed-icon case drawn at
                        // scale 1 instead of 2.
                        resourceSprite.spriteName = "tiger_machine_node_nothing";
                        resourceSprite.transform.parent.localScale = Vector3.one;
                        resourceSprite.MakePixelPerfect();

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_NOTHING_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_nothing_{0}", eventIndex));
                        break;
                    }
                case RandomEventType.CrazyCollect:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // CrazyCollect reuses the Civilian resource icon.
                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.Civilian);
                        resourceSprite.MakePixelPerfect();

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_COLLECTION_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_collection_{0}", eventIndex));
                        break;
                    }
                case RandomEventType.FinishBuild:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.Hammer);
                        resourceSprite.MakePixelPerfect();

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_COMPLETE_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_complete_{0}", eventIndex));
                        break;
                    }
                case RandomEventType.ShopDiscount:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.Discount);
                        resourceSprite.MakePixelPerfect();

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_DISCOUNT_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_market_{0}", eventIndex));

                        // Beyond the display, this case changes UI state: the market is readied
                        // for a free refresh and the city UI shows its market dot. Both run again
                        // on every assignment of a ShopDiscount event.
                        UISystem.Instance.marketUI.ReadyToRefreshShopFreely(true);
                        UISystem.Instance.cityUI.ShowMarketDot(true);
                        break;
                    }
                case RandomEventType.KillRobber:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.KillRobber);
                        resourceSprite.MakePixelPerfect();

                        // Counts robbers on the city UI, minus one when a boss is present. With
                        // RobberCount 3 and a boss, the count is 2, so a knight-errant sentence is
                        // shown; with RobberCount 1 and a boss, it is 0 and a nothing sentence is
                        // shown instead.
                        int eventRobberIndex = UISystem.Instance.cityUI.RobberCount - (Robber.hasBoss ? 1 : 0);
                        if (eventRobberIndex > 0)
                        {
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_KILL_ROBBER_MAX_NUMBER);
                            eventLabel.text = LocalizationTool.GetText(string.Format("event_knighterrant_{0}", eventIndex));
                        }
                        else
                        {
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_NOTHING_MAX_NUMBER);
                            eventLabel.text = LocalizationTool.GetText(string.Format("event_nothing_{0}", eventIndex));
                        }
                        break;
                    }
                case RandomEventType.GetTask:
                    {
                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // When a task already exists, the card looks like the Nothing case:
                        // nothing sprite, scale 1 and a nothing sentence. Otherwise it shows the
                        // GetTask icon at double scale.
                        if (randomEvent.taskExist)
                        {
                            sfxClipName = sfxClipName.sfx_gain_resource;

                            resourceSprite.spriteName = "tiger_machine_node_nothing";
                            resourceSprite.transform.parent.localScale = Vector3.one;

                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_NOTHING_MAX_NUMBER);
                            eventLabel.text = LocalizationTool.GetText(string.Format("event_nothing_{0}", eventIndex));
                        }
                        else
                        {
                            sfxClipName = sfxClipName.sfx_gain_resource;

                            resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.GetTask);

                            // Reads event_task keys but draws its variant index from the same
                            // range as FinishBuild.
                            int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_COMPLETE_MAX_NUMBER);
                            eventLabel.text = LocalizationTool.GetText(string.Format("event_task_{0}", eventIndex));
                        }
                        // A single MakePixelPerfect after either branch sizes whichever sprite was
                        // chosen.
                        resourceSprite.MakePixelPerfect();

                        break;
                    }
                case RandomEventType.GetProp:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        // Props supply their own sprite and name; the template gets the prop name
                        // as {0} and the amount as {1}.
                        resourceSprite.spriteName = randomEvent.prop.SpriteNameText;
                        resourceSprite.MakePixelPerfect();

                        string propName = randomEvent.prop.NameText;

                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_PROP_GET_MAX_NUMBER);
                        eventLabel.text = string.Format(
                        LocalizationTool.GetText(string.Format("event_prop_get_{0}", eventIndex)),
                        propName, randomEvent.itemAddCount);

                        break;
                    }
                case RandomEventType.SecretShopShow:
                    {
                        sfxClipName = sfxClipName.sfx_gain_resource;

                        heroTexture.gameObject.SetActive(false);
                        resourceSprite.gameObject.SetActive(true);

                        resourceSprite.spriteName = string.Format("resource_{0}", (int)ResourceId.SecretShop);
                        resourceSprite.MakePixelPerfect();

                        // Secret-shop sentences take no arguments.
                        int eventIndex = RandomTool.IntRange(1, Constant.LOC_EVENT_SECRET_SHOP_MAX_NUMBER);
                        eventLabel.text = LocalizationTool.GetText(string.Format("event_secret_shop_{0}", eventIndex));

                        break;
                    }
            }
        }
    }

    void Start()
    {
        // Hides the level-up effect and subscribes ShowEnd to the UIAnimation's show-end event, so
        // a UIAnimation must sit on the same GameObject.
        heroLevelUpVFX.gameObject.SetActive(false);

        GetComponent<UIAnimation>().Event_ShowEnd += ShowEnd;
    }

    void Update()
    {

    }

    /// <summary>
    /// Plays the sound picked by the last RandomEvent assignment each time the card becomes active,
    /// so a card re-enabled without a new event replays the previous sound.
    /// </summary>
    void OnEnable()
    {
        if (sfxClipName != sfxClipName.nothing)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName);
        }
    }

    private void ShowEnd()
    {
        if (randomEvent.type == RandomEventType.FindHero && randomEvent.heroState == 2)
        {

        }
    }
}
