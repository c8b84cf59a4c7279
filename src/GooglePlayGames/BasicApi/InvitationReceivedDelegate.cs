/*
 * Handler signature receiving an invitation and a flag saying whether to auto-accept it.
 */
using GooglePlayGames.BasicApi.Multiplayer;
namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
