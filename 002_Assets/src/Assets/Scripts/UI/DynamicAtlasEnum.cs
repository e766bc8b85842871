// The atlases that are loaded from asset bundles when a page or prefab needs them (DynamicAtlasProvider).
public enum DynamicAtlasEnum
{
    City,
    WorldMap,
    Building,
    LessUsed,
    Family,
    AttackCity,
    Portral,
}
