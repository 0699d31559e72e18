// Stand-in for the GameCenter social platform (there is no GameCenter here): its local user is never
// authenticated.
namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		UserState state { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string userName { get { return string.Empty; } }
			public string id { get { return "0"; } }
			public UserState state { get { return UserState.Offline; } }
		}

		readonly ILocalUser _LocalUser = new LocalUser();

		public ILocalUser localUser { get { return _LocalUser; } }
	}
}
