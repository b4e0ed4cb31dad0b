/*
 * Game entity plus its FluentValidation rules. Validate builds a new GameValidator on each call.
 * ValidateOrThrow turns a failed result into one exception. The validator only requires
 * DisplayName to be non-empty, so null, "" and whitespace-only names fail. The other columns are
 * non-null but unchecked. GameUsers is the inverse of GameUser.Game.
 */
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;

namespace OfficeTheGathering.Server.Database.Entities
{
    [Table("Games")]
    [DebuggerDisplay("Game {DisplayName} ({Id})")]
    public class Game : BaseEntity
    {
        [MaxLength(100)]
        [Required]
        public string DisplayName { get; set; } = null!;
        [Required]
        public int CurrentTurn { get; set; }
        [Required]
        public bool Ready { get; set; }
        [Required]
        public bool Over { get; set; }
        [Required]
        public int Difficulty { get; set; }
        [InverseProperty(nameof(GameUser.Game))]
        public List<GameUser> GameUsers { get; set; } = [];

        public FluentValidation.Results.ValidationResult Validate()
        {
            var validator = new GameValidator();
            return validator.Validate(this);
        }
        public void ValidateOrThrow()
        {
            var validation = this.Validate();
            if (!validation.IsValid)
            {
                // Each validation error becomes a plain Exception carrying only its message, so
                // one bad DisplayName gives an AggregateException with one inner exception.
                throw new AggregateException(validation.Errors.Select(e => new Exception(e.ErrorMessage)));
            }
        }
    }
    public class GameValidator : AbstractValidator<Game>
    {
        public GameValidator()
        {
            RuleFor(x => x.DisplayName).NotEmpty();
        }
    }
}
