/*
 * Application-wide user kinds, stored as integers: ordinary member, administrator or bot.
 */
namespace OfficeTheGathering.Server.Database.Entities;

public enum UserRoles
{
    Member = 0,
    Administrator = 1,
    Bot = 2,
}
