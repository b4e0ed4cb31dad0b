/*
 * Application user with a provider key, display name, email and role, plus its GameUser rows, of
 * which there is at most one per game.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

namespace OfficeTheGathering.Server.Database.Entities;

[Table("Users")]
[DebuggerDisplay("User {DisplayName} ({Id})")]
public class User : BaseEntity
{
    [Required]
    [MaxLength(100)]
    public string ProviderKey { get; set; }

    [Required]
    [MaxLength(100)]
    public string DisplayName { get; set; }

    [Required]
    [MaxLength(2000)]
    public string Email { get; set; }

    public UserRoles Role { get; set; }

    [InverseProperty(nameof(GameUser.User))]
    public List<GameUser> GameUsers { get; set; } = new();
}
