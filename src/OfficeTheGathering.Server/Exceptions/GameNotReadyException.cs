/*
 * GameException subtype with no message or data; recognised purely by type.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class GameNotReadyException : GameException
    {
        public GameNotReadyException() { }
    }
}
