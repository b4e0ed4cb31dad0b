/*
 * Internal GameException subtype, visible only inside this assembly, carrying no message.
 */
namespace OfficeTheGathering.Server.Exceptions
{
    internal class OwnerCantAccepsOrDeclineGameException : GameException
    {
        public OwnerCantAccepsOrDeclineGameException() { }
    }
}
