/*
 * Identifies the game user taking a turn and the perk they chose.
 */
namespace OfficeTheGathering.Server.Models;

public class PlayTurnParameters
{
	public string GameUserId { get; set; }
	public string GameUserPerkId { get; set; }
}
