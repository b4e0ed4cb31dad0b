/*
 * Collects what happened in one turn: the game user, messages, perk type, perk outcome, whether a
 * new day began and any new level. Messages starts as an empty list and PerkType as a new object.
 * The two nullable members stay null until set.
 */
using OfficeTheGathering.Server.Database.Entities;
using System.Collections.Generic;

namespace OfficeTheGathering.Server.Models;

public class PlayTurnResult
{
	public GameUser GameUser { get; set; }
	public List<GameUserMessage> Messages { get; set; } = new List<GameUserMessage>();
	public PerkType PerkType { get; set; } = new PerkType();
	public bool? PerkSucceeded { get; set; }
	public bool NewDayStarted { get; set; }
	public ExperienceLevels? LeveledUpTo { get; set; }
}
