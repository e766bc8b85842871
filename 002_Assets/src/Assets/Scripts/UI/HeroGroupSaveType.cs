/// <summary>
/// The battle a saved hero group is for: invading or attacking a city.
/// </summary>
public enum HeroGroupSaveType
{
    ForInvade,
    ForAttackCity,
}
