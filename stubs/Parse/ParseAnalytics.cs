// Stand-in for the Parse SDK's analytics (the Parse service is not reachable here): records the events.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseAnalytics
	{
		/// <summary>The events tracked, in order, with their dimensions.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, string>>> Events = new List<KeyValuePair<string, IDictionary<string, string>>>();

		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
		{
			lock (Events) Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, dimensions));
			return Task.CompletedTask;
		}
	}
}
