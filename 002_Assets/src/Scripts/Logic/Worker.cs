/*
 * Describes one worker type. Init loads its data row by id, caches the sprite name and the
 * localized name and description, and sets the food consumption field inherited from Population.
 * Building and Resource are plain references that other code sets.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class Worker : Population {

    WorkerId id;
    WorkerData workerData;
    Building building;
    Resource resource;

    string nameText;
    string spriteNameText;
    string descriptionText;

    public Worker(WorkerId _id)
    {
        Init(_id);
    }

    /// <summary>
    /// Can be called again to switch to another id; building and resource keep their current
    /// values.
    /// </summary>
    public void Init(WorkerId _id)
    {
        Id = _id;
        workerData = DataManager.GetWorkerData((int)Id);
        spriteNameText = workerData.Image;
        // Text keys are built from the numeric id, so id 3 reads worker_name_3.
        nameText = LocalizationTool.GetText("worker_name_" + (int)Id);
        // The description text is a format string whose {0} receives the worker's food
        // consumption.
        descriptionText = string.Format(LocalizationTool.GetText("worker_description_" + (int)_id), workerData.ConsumeFood);
        ConsumeFoodSingleCount = workerData.ConsumeFood;
    }

    public WorkerId Id
    {
        get { return id;}
        set { id = value; }
    }


    public WorkerData WorkerData   {
        get { return workerData; }
    }

    public string NameText
    {
        get { return nameText; }
    }

    public string SpriteNameText
    {
        get { return spriteNameText; }
    }

    public string DescriptionText
    {
        get { return descriptionText; }
    }



    public Building Building
    {
        get { return building; }
        set { building = value; }
    }

    public Resource Resource
    {
        get { return resource; }
        set { resource = value; }
    }
}
