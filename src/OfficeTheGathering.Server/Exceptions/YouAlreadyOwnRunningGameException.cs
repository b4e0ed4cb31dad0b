/*
 * Message-less GameException subtype; handlers distinguish it only by its type.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class YouAlreadyOwnRunningGameException : GameException
    {
        public YouAlreadyOwnRunningGameException() { }
    }
}
