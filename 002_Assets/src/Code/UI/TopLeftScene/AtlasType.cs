/// <summary>
/// Three atlases; main is 0, the default.
/// </summary>
public enum AtlasType
{
    main,
    person,
    login,
}
