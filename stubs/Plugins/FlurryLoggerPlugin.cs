// Stand-in for the Flurry plug-in's own switch (the analytics service is not reachable here).
public static class FlurryLoggerPlugin
{
	public static bool Enabled;
}
