/// <summary>
/// An object with a unique id: the owner key of parameter modifiers and effect subscribers.
/// </summary>
public interface IObject
{
    int GUID { get; }
}
