/*
 * Carries a game id and a flag choosing between accepting and declining.
 */
namespace OfficeTheGathering.Server.Models;

public class AcceptOrDeclineGameParameters
{
	public string GameId { get; set; }
	public bool Accept { get; set; }
}
