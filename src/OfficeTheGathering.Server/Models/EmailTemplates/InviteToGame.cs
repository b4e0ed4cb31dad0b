/*
 * Holds the three display names an invitation email needs: inviter, invitee and game.
 */
namespace OfficeTheGathering.Server.Models.EmailTemplates;

class InviteToGame
{
	public string InvitingUserDisplayName { get; set; }
	public string InvitedUserDisplayName { get; set; }
	public string GameDisplayName { get; set; }
}
