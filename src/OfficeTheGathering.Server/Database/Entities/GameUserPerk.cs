/*
 * A perk type held by a game user. Its nullable fields record when it was used, whether it
 * succeeded, and when and for which level it was granted.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("GameUserPerks")]
[Index(nameof(PerkTypeId), nameof(GameUserId))]
public class GameUserPerk : BaseEntity
{
    [Required]
    [MaxLength(20)]
    public string PerkTypeId { get; set; }

    [ForeignKey(nameof(PerkTypeId))]
    public PerkType PerkType { get; set; }

    [Required]
    [MaxLength(20)]
    public string GameUserId { get; set; }

    [ForeignKey(nameof(GameUserId))]
    public GameUser GameUser { get; set; }

    public int? AtTurn { get; set; }

    [Required]
    public bool Spent { get; set; }

    public bool? Success { get; set; }

    public int? GrantedAtTurn { get; set; }

    public ExperienceLevels? GrantedForLevel { get; set; }
}
