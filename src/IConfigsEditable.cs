/// <summary>
/// A config holder of the editor: loads, validates and saves one config file.
/// </summary>
public interface IConfigsEditable
{
    string Save();
    void Load();
    bool Validate(ref string message);
}
