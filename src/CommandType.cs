/// <summary>
/// Commands whose marker CacheManager.Play shows; the value indexes CacheManager.CommandEffectPrefabs.
/// </summary>
public enum CommandType
{
}
