/*
 * Game error for declining a game one was never invited to.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class NotInvitedException : GameException
    {
        public NotInvitedException() { }
    }
}
