/// <summary>
/// Chat entry kinds: world, family and private, each with a my variant, plus chatTime.
/// </summary>
public enum ChatType
{
	world,
	family,
	privateChat,
	myWorld,
	myFamily,
	myPrivateChat,
	chatTime,
}
