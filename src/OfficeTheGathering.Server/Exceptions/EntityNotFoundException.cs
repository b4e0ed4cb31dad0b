/*
 * Derives straight from Exception, so catching GameException does not catch it.
 */
using System;

namespace OfficeTheGathering.Server.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException()
        {
        }
    }
}
