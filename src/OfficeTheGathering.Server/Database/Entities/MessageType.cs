/*
 * Catalog entry for a kind of message, with its experience, boredom, aggravation, stamina and
 * saving-throw figures and a quantity. GameUserMessage rows point to it through MessageTypeId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("MessageTypes")]
[DebuggerDisplay("MessageType {DisplayName} ({Id})")]
public class MessageType : BaseEntity
{
    [Required]
    [MaxLength(100)]
    public string DisplayName { get; set; }

    [Required]
    public int Experience { get; set; }

    [Required]
    public int Boredom { get; set; }

    [Required]
    public int Aggravation { get; set; }

    [Required]
    public int SavingThrow { get; set; }

    [Required]
    public int Stamina { get; set; }

    [Required]
    public int Quantity { get; set; }
}
