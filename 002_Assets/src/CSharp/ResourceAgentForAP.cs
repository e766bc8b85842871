/*
 * Presents the player's AP as a Resource, so resource-displaying code can treat AP like any other
 * resource. The count reads and writes Player's AP, the texts are localized once at construction,
 * and Event_CountChanged can optionally follow AP changes.
 */
using System.Collections.Generic;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;

public class ResourceAgentForAP : Resource
{
    private string nameText;
    private string descriptionText;

    /// <param name="followAPChanges">raise Event_CountChanged whenever the player's AP changes</param>
    public ResourceAgentForAP(bool followAPChanges)
        : base(ResourceId.None, CreateResourceData())
    {
        // The texts are read once here, so a later language change is not picked up by this agent.
        nameText = LocalizationTool.GetText("ap");
        descriptionText = LocalizationTool.GetText("ap_description");

        if (followAPChanges)
        {
            Player.Instance.Event_APChanged += OnCountChanged;
        }
    }

    private static ResourceData CreateResourceData()
    {
        ResourceData data = new ResourceData();
        data.ID = (int)ResourceId.None;
        data.ConsumeResourceList = new List<Pair<int, int>>();
        return data;
    }

    public override int ResourceCount
    {
        get { return Player.AP; }
    }

    public override void SetCount(int count)
    {
        // Negative counts are clamped to 0, so -3 stores 0.
        Player.APFloat = count < 0 ? 0 : count;
    }

    public override string NameText
    {
        get { return nameText; }
    }

    public override string SpriteNameText
    {
        get { return "game_ap"; }
    }

    public override string DescriptionText
    {
        get { return descriptionText; }
    }
}
