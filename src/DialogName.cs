/// <summary>
/// Lobby dialogs; GameAPI holds one per value, 0..12.
/// </summary>
public enum DialogName
{
    Authors,
    Bank,
    Confirmation,
    Exchange,
    MainMenu,
    Map,
    Message,
    Options,
    Raiting,
    RandomRoom,
    Room,
    SelectRoom,
    WaitingResponse
}
