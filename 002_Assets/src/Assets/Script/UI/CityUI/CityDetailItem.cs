/*
 * Shows one row of the city detail list as a name and a number. The row is bound to one game
 * object: a building, worker, soldier, hero or sub-city. Assigning DataObject first removes the
 * row's handler from the old object's change event, then fills the labels from the new object and
 * subscribes to its event. The number label then updates by itself when the level or population
 * changes. Sub-cities only set the labels once, since no event is subscribed for them. Each row
 * also plays a button sound when clicked.
 */
using UnityEngine;

public class CityDetailItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel numberLabel;

    public UITable subItemTable;

    public string NameText
    {
        get { return nameLabel.text; }
        set
        {
            nameLabel.text = value;
        }
    }

    public string NumberText
    {
        get { return numberLabel.text; }
        set { numberLabel.text = value; }
    }

    private object dataObject;

    /// <summary>
    /// Handlers are removed from the old object before the field is replaced, so the row never
    /// listens to two objects. Setting null just removes the old handler and leaves the labels
    /// showing the last values. An object of any type not listed here leaves both labels unchanged.
    /// </summary>
    public object DataObject
    {
        get { return dataObject; }
        set
        {
            //unregist
            if (dataObject != null)
            {
                if (dataObject is Building)
                {
                    Building dataObj = dataObject as Building;
                    dataObj.Event_LevelChanged -= BuildingLevelChanged;
                }
                else if (dataObject is Worker)
                {
                    Worker dataObj = dataObject as Worker;
                    // Worker and Soldier share one handler, which only reads the count from the
                    // Population it receives.
                    dataObj.Event_PopulationCountChanged -= PopulationCountChanged;
                }
                else if (dataObject is Soldier)
                {
                    Soldier dataObj = dataObject as Soldier;
                    dataObj.Event_PopulationCountChanged -= PopulationCountChanged;
                }
                else if (dataObject is Hero)
                {
                    Hero dataObj = dataObject as Hero;
                    dataObj.Event_LevelChanged -= HeroLevelChanged;
                }
            }

            //regist
            dataObject = value;

            if (dataObject != null)
            {
                if (dataObject is Building)
                {
                    Building dataObj = dataObject as Building;
                    dataObj.Event_LevelChanged += BuildingLevelChanged;

                    nameLabel.text = dataObj.NameText;
                    numberLabel.text = string.Format("{0}{1}", dataObj.Level, LocalizationTool.GetText("level"));
                }
                else if (dataObject is Worker)
                {
                    Worker dataObj = dataObject as Worker;
                    dataObj.Event_PopulationCountChanged += PopulationCountChanged;

                    nameLabel.text = dataObj.NameText;
                    numberLabel.text = dataObj.PopulationCount.ToString();
                }
                else if (dataObject is Soldier)
                {
                    Soldier dataObj = dataObject as Soldier;
                    dataObj.Event_PopulationCountChanged += PopulationCountChanged;

                    nameLabel.text = dataObj.NameText;
                    numberLabel.text = dataObj.PopulationCount.ToString();
                }
                else if (dataObject is Hero)
                {
                    Hero dataObj = dataObject as Hero;
                    dataObj.Event_LevelChanged += HeroLevelChanged;

                    nameLabel.text = dataObj.NameText;
                    numberLabel.text = string.Format("{0}{1}", dataObj.Level, LocalizationTool.GetText("level"));
                }
                else if (dataObject is SubCity)
                {
                    SubCity dataObj = dataObject as SubCity;

                    // The name combines the sub-city's own name with text for its level class, and
                    // the number shows the level's name text.
                    nameLabel.text = string.Format("{0}{1}", dataObj.name, City.GetCityClassText(dataObj.level));
                    numberLabel.text = City.GetCityLevelNameText(dataObj.level);
                }
            }
        }
    }

    public void RepositionChild()
    {
        // The sub-item table is optional; rows without one skip the reposition.
        if (subItemTable != null)
        {
            subItemTable.Reposition();
        }
    }

    private void BuildingLevelChanged(Building building)
    {
        numberLabel.text = string.Format("{0}{1}", building.Level, LocalizationTool.GetText("level"));
    }

    private void PopulationCountChanged(Population population)
    {
        numberLabel.text = population.PopulationCount.ToString();
    }

    private void HeroLevelChanged(Hero hero)
    {
        numberLabel.text = string.Format("{0}{1}", hero.Level, LocalizationTool.GetText("level"));
    }

    private void Start()
    {
        AttachSound();
    }

    private void AttachSound()
    {
        // Reuses an existing event trigger if there is one, so the click sound attaches without
        // replacing other click handlers.
        UIEventTrigger trigger = GetComponent<UIEventTrigger>();

        if (trigger == null)
        {
            trigger = gameObject.AddComponent<UIEventTrigger>();
        }

        EventDelegate.Add(trigger.onClick, () =>
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        });
    }
}
