/*
 * Player experience ranks in ascending order, stored as integers from 0 to 4.
 */
namespace OfficeTheGathering.Server.Database.Entities;

public enum ExperienceLevels
{
    Junior = 0,
    MidSenior = 1,
    Senior = 2,
    Master = 3,
    Founder = 4,
}
