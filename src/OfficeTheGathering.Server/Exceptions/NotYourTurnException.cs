/*
 * GameException subtype without message or payload, identified solely by type.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class NotYourTurnException : GameException
    {
        public NotYourTurnException() { }
    }
}
