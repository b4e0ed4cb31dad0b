/*
 * A message delivered to a game user at a given turn. It points to the MessageType that defines
 * its effects and carries flags for consumption and a failed saving throw.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("GameUserMessages")]
[DebuggerDisplay("GameUserMessage {MessageType.DisplayName} ({Id})")]
public class GameUserMessage : BaseEntity
{
    [Required]
    [MaxLength(20)]
    public string MessageTypeId { get; set; }

    [ForeignKey(nameof(MessageTypeId))]
    public MessageType MessageType { get; set; }

    [Required]
    [MaxLength(20)]
    public string GameUserId { get; set; }

    [ForeignKey(nameof(GameUserId))]
    public GameUser GameUser { get; set; }

    [Required]
    public int AtTurn { get; set; }

    [Required]
    public bool Consumed { get; set; }

    /// <summary>
    /// A whole-number multiplier that defaults to 1 on a new instance, unlike
    /// PerkType.EffectsMultiplier, which is a double.
    /// </summary>
    [Required]
    public int EffectsMultiplier { get; set; } = 1;

    [Required]
    public bool SavingThrowFailed { get; set; }
}
