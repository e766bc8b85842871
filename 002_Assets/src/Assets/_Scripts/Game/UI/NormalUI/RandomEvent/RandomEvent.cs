/*
 * Holds one random event: its data, its type, and the hero, resource or prop it concerns.
 */
using SLGSanGuo.DataClass;

public class RandomEvent
{
    public EventData eventData;
    public RandomEventType type;

    public Hero hero;
    public int heroState;
    public HeroSoul heroSoul;

    public Resource resource;
    public Prop prop;
    public int itemAddCount;

    public bool taskExist;
}
