/*
 * Works out how many equipment items could be made from current resources, without spending
 * anything. TakeEquipment registers equipment whose data lists consumed resources, and merges each
 * resource's per-item rate into one total per resource id. CondiProduce then caps a requested
 * count by what each resource can still cover after earlier reservations, and records that amount
 * as reserved. Reset clears both lists so a new calculation can start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CondiEquipmentProducer
{
    List<EquipmentToEquipmentCount> condiEquipmentList = new List<EquipmentToEquipmentCount>();
    List<ResourceToResourceRate> consumingResourceList = new List<ResourceToResourceRate>();

    public int CondiCanProducedCount
    {
        get { return 0; }
    }

    public List<ResourceToResourceRate> ConsumingResourceList
    {
        get { return consumingResourceList; }
    }

    public void Reset()
    {
        condiEquipmentList.Clear();
        consumingResourceList.Clear();
    }

    public void TakeEquipment(Resource equipment)
    {
        // Equipment with no consumption list is ignored entirely. Rates add up: two equipments
        // each needing 2 of the same resource give a rate of 4, so one produced round reserves 4.
        if (equipment.ResourceData.ConsumeResourceList.Count <= 0)
            return;

        EquipmentToEquipmentCount condiEquipment = new EquipmentToEquipmentCount();
        condiEquipment.equipmentId = equipment.Id;
        condiEquipment.condiProducedCount = 0;
        condiEquipment.ownedCount = equipment.ResourceCount;


        condiEquipmentList.Add(condiEquipment);

        for (int i = 0; i < equipment.ResourceData.ConsumeResourceList.Count; ++i)
        {
            ResourceId consumingResourceId = (ResourceId)equipment.ResourceData.ConsumeResourceList[i].d1;
            int consumingResourceRate = equipment.ResourceData.ConsumeResourceList[i].d2;


            bool add = false;
            for (int j = 0; j < consumingResourceList.Count; ++j)
            {
                if (consumingResourceId == consumingResourceList[j].resourceId)
                {
                    consumingResourceList[j].rate += consumingResourceRate;
                    add = true;
                    break;
                }
            }
            if (!add)
            {
                ResourceToResourceRate consumingResource = new ResourceToResourceRate();
                consumingResource.rate = consumingResourceRate;
                consumingResource.resourceId = consumingResourceId;
                consumingResourceList.Add(consumingResource);
            }
        }
    }

    /// <summary>
    /// Returns targetCount unchanged if no resources were registered. Otherwise, e.g. resource
    /// count 100, already reserved 20, rate 30: (100 − 20) / 30 = 2, so a target of 5 becomes 2,
    /// and the reserved count rises by 60 to 80.
    /// </summary>
    public int CondiProduce(int targetCount)
    {
        int realCount = targetCount;
        for (int i = 0; i < consumingResourceList.Count; ++i)
        {
            // Integer division rounds down, so a partly covered round doesn't count.
            int tmpTargetCount = (GameSystem.Resources[consumingResourceList[i].resourceId].ResourceCount - consumingResourceList[i].condiConsumedCount) / consumingResourceList[i].rate;
            if (tmpTargetCount < realCount)
            {
                realCount = tmpTargetCount;
            }
        }

        for (int i = 0; i < consumingResourceList.Count; ++i)
        {
            // Reservations build up across calls, so a second call only sees what the first one
            // left.
            consumingResourceList[i].condiConsumedCount += realCount * consumingResourceList[i].rate;
        }
        for (int i = 0; i < condiEquipmentList.Count; ++i)
        {
            condiEquipmentList[i].condiProducedCount += realCount;
        }
        return realCount;
    }

    public class ResourceToResourceRate
    {
        public ResourceId resourceId;
        public int rate;
        public int condiConsumedCount;
    }

    /// <summary>
    /// ownedCount is the count taken when TakeEquipment ran; CondiCount adds the amount reserved
    /// for production on top of it.
    /// </summary>
    class EquipmentToEquipmentCount
    {
        public ResourceId equipmentId;
        // 记录制作的
        public int condiProducedCount;
        public int ownedCount;

        public int CondiCount
        {
            get { return condiProducedCount + ownedCount; }
        }
    }
}
