/*
 * Fixed integer codes for game lifecycle events, from creation or cancellation through to a played
 * turn.
 */
namespace OfficeTheGathering.Server.Services;

public enum WellKnownEvents
{
    GameCreated = 0,
    GameCanceled = 1,
    GameReady = 2,
    TurnPlayed = 3,
}
