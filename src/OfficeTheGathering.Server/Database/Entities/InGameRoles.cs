/*
 * A user's standing within one game, rising from invited through player to owner.
 */
namespace OfficeTheGathering.Server.Database.Entities;

public enum InGameRoles
{
    Invited = 0,
    Player = 1,
    Owner = 2,
}
