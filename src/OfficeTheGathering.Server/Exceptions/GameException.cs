/*
 * Base of the game-rule exceptions; catching it also catches every subtype.
 */
using System;

namespace OfficeTheGathering.Server.Exceptions
{
    public class GameException : Exception
    {
        public GameException() { }
    }
}
