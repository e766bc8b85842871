/// <summary>
/// Three values numbered 0 to 2; self, being 0, is the default.
/// </summary>
public enum RelationshipType
{
    self,
    partner,
    enemy,
}
