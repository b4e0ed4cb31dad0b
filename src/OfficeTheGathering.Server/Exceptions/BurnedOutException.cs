/*
 * GameException subtype with no message; callers tell it apart by type alone.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class BurnedOutException : GameException
    {
        public BurnedOutException() { }
    }
}
