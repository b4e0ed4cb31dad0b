/*
 * One player's state within one game: experience and level, the boredom, aggravation and stamina
 * meters, role, seat order and current turn, plus the messages and perks the player holds. Two
 * unmapped properties are derived from these stored values: a saving-throw bonus and a burned-out
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace OfficeTheGathering.Server.Database.Entities;

/// <summary>
/// The unique index on GameId and UserId lets a user have at most one row per game.
/// </summary>
[Table("GameUsers")]
[Index(
    nameof(GameId),
    nameof(UserId),
    IsUnique = true)]
public class GameUser : BaseEntity
{
    [Required]
    [MaxLength(20)]
    public string GameId { get; set; }

    [ForeignKey(nameof(GameId))]
    public Game Game { get; set; }

    [Required]
    [MaxLength(20)]
    public string UserId { get; set; }

    [ForeignKey(nameof(UserId))]
    public User User { get; set; }

    [Required]
    public int Experience { get; set; }

    [Required]
    public ExperienceLevels Level { get; set; }

    /// <summary>
    /// Derived from Level and never stored. MidSenior and Senior both give +1, so moving from
    /// MidSenior to Senior leaves the bonus unchanged.
    /// </summary>
    [NotMapped]
    public int SavingThrowModifier
    {
        get
        {
            return Level switch
            {
                ExperienceLevels.Junior => 0,
                ExperienceLevels.MidSenior => 1,
                ExperienceLevels.Senior => 1,
                ExperienceLevels.Master => 2,
                ExperienceLevels.Founder => 3,
                _ => 0,
            };
        }
    }

    [Required]
    public int Boredom { get; set; }

    [Required]
    public int Aggravation { get; set; }

    /// <summary>
    /// A new instance starts at 100, and BurnedOut trips once stamina falls to 0 or below.
    /// </summary>
    [Required]
    public int Stamina { get; set; } = 100;

    [Required]
    public InGameRoles Role { get; set; }

    [Required]
    public int Order { get; set; }

    [Required]
    public int CurrentTurn { get; set; }

    /// <summary>
    /// Any one meter is enough. For example, Stamina 40, Aggravation 100 and Boredom 10 counts as
    /// burned out because Aggravation alone reached 100.
    /// </summary>
    [NotMapped]
    public bool BurnedOut => Stamina <= 0 || Aggravation >= 100 || Boredom >= 100;

    [Required]
    public bool Winner { get; set; }

    [InverseProperty(nameof(GameUserMessage.GameUser))]
    public List<GameUserMessage> GameUserMessages { get; set; } = new();

    [InverseProperty(nameof(GameUserPerk.GameUser))]
    public List<GameUserPerk> GameUserPerks { get; set; } = new();
}
