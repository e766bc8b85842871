// A prefab item whose sprites show a dynamic atlas (DynamicAtlasProvider).
public interface IDynamicSpritesProvider
{
	UISprite[] DynamicSprites { get; set; }
}
