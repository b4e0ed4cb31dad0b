/*
 * Carries the id of the game that a cancel request targets.
 */
namespace OfficeTheGathering.Server.Models;

public class CancelGameParameters
{
	public string GameId { get; set; }
}
