/*
 * Marker GameException subtype carrying no message; callers match on its type.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class GameOverException : GameException
    {
        public GameOverException() { }
    }
}
