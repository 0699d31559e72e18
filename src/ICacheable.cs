/// <summary>
/// An object kept in a pool: put away when it ends, taken out when it is used again.
/// </summary>
public interface ICacheable
{
    void PutToCache();
    void ExtractFromCache();
}
