/*
 * Message-less GameException subtype, caught and distinguished only by its type.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    public class CantUseThisPerkException : GameException
    {
        public CantUseThisPerkException() { }
    }
}
