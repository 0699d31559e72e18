/// <summary>
/// Network timing: how far behind the newest state other clients show a streamed unit.
/// </summary>
public static class NetworkPingCounter
{
    public static double InterpolationTime = 0.1;
}
