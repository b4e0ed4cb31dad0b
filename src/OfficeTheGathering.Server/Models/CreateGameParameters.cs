/*
 * Carries a display name and the list of player ids for a new game.
 */
using System.Collections.Generic;

namespace OfficeTheGathering.Server.Models;

public class CreateGameParameters
{
	public string DisplayName { get; set; }

	public List<string> PlayerIds { get; set; }
}
