/// <summary>
/// Three values numbered 0 to 2; NewName is the default value.
/// </summary>
public enum RenameType
{
	NewName,
	UseRenameCard,
	RenameRandom,
}
