/// <summary>
/// A config that DataBase loads: Initialize checks its own data and builds its lookups, then
/// ResolveReferences looks up other configs. Errors are appended to message.
/// </summary>
public interface IDatabaseConfig
{
    bool Initialize(ref string message);
    bool ResolveReferences(ref string message);
}
