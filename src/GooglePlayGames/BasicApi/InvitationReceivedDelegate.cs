using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Invoked when the user has received an invitation to play, not from within the game.
	/// </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation,
		bool shouldAutoAccept);
}
