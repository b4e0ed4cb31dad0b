/*
 * GameException subtype with no message; code reacts to its type alone.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class YouDontOwnThisGameException : GameException
    {
        public YouDontOwnThisGameException() { }
    }
}
