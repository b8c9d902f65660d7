// Stand-in for the Google Play Games SDK types that the fragments in src/GooglePlayGames name but do not hold.
namespace GooglePlayGames
{
    public interface TokenClient { }
}

namespace GooglePlayGames.Native.Cwrapper
{
    public static class Types { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration { }
    public class PlayerStats { }
    public enum CommonStatusCodes { }
    public enum ResponseStatus { }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}
