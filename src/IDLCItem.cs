// A downloadable content item of a platform store (GooglePlayPlatform has none).
public interface IDLCItem
{
}
