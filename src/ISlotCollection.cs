/// <summary>
/// A set of item slots.
/// </summary>
public interface ISlotCollection
{
}
