/*
 * Plain record naming a storage by type and id, plus hero ids for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroGroup
{
    public int storageId;
    public HeroStorageType heroStorageType = HeroStorageType.invadeSoldier;
    public List<HeroId> heroIdList = new List<HeroId>();
}
