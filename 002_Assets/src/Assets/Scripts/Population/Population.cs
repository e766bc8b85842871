/*
 * Holds a population count and its hungry part, both kept through SecurityTool's int encryption
 * and decrypted on each read. Setting PopulationCount raises both change events, one with the
 * instance and one without; setting the hungry count raises none. Event_Unlock fires only on a
 * false-to-true change of Unlocked.
 */
using System;
using GOLib.Tool;

public class Population
{
    public Action<Population> Event_PopulationCountChanged;
    public Action Event_PopulationCountChanged_NoParameter;
    public Action<Population> Event_Unlock;

    /// <summary>
    /// The fields start as encrypted 0, so the getters decode to 0 before any set.
    /// </summary>
    private int populationCount = SecurityTool.EncryptInt(0);
    private int hungeryPopulationCount = SecurityTool.EncryptInt(0);
    private int consumeFoodSingleCount;
    private bool unlocked = false;

    public int PopulationCount
    {
        get { return SecurityTool.DecryptInt(populationCount); }
        set
        {
            populationCount = SecurityTool.EncryptInt(value);

            // Both events fire on every set, even when the value does not change.
            if (Event_PopulationCountChanged != null)
                Event_PopulationCountChanged(this);

            if (Event_PopulationCountChanged_NoParameter != null)
                Event_PopulationCountChanged_NoParameter();
        }
    }

    public int HungeryPopulationCount
    {
        get { return SecurityTool.DecryptInt(hungeryPopulationCount); }
        set { hungeryPopulationCount = SecurityTool.EncryptInt(value); }
    }

    public int ValidCount
    {
        get
        {
            int count = PopulationCount - HungeryPopulationCount;
            // For example, 10 people with 3 hungry give 7; 3 people with 5 hungry give 0, never a
            // negative number.
            return count > 0 ? count : 0;
        }
    }

    public int ConsumeFoodSingleCount
    {
        get { return consumeFoodSingleCount; }
        set { consumeFoodSingleCount = value; }
    }

    public bool Unlocked
    {
        get { return unlocked; }
        set
        {
            bool lastUnlocked = unlocked;
            unlocked = value;

            if (unlocked && !lastUnlocked && Event_Unlock != null)
                Event_Unlock(this);
        }
    }
}
