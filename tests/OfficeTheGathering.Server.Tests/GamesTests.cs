/*
 * Drives the games API end to end as the test users. It covers creation, invitations,
 * cancellation, turns, perks acting on the message queue, and level-ups. Several tests first
 * restrict the message and perk types so that the rolls become predictable, then check exact
 * resulting numbers.
 */
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Models;
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace OfficeTheGathering.Server.Tests;

public class GamesTests : ServerTestBase
{
	/// <summary>
	/// A refusal must carry the expected status and have the exception's type name in its reason
	/// phrase.
	/// </summary>
	static async Task AssertRefused(HttpResponseMessage response, HttpStatusCode statusCode, string exception)
	{
		Assert.True(response.ReasonPhrase.Contains(exception), response.ReasonPhrase);
		Assert.Equal(statusCode, response.StatusCode);
	}

	[Fact]
	public async Task CreateGameInvitesHumansAndAddsBots()
	{
		// The list repeats Marta and includes Sergio himself, and both extras are skipped. This
		// leaves the owner, Marta invited and the bot as a player, in that order. Marta's pending
		// invitation keeps the game unready at turn 0.
		var response = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds = new[] { MartaId, SergioId, Bot1Id, MartaId } });
		Game game = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Game>();

		Assert.Equal((false, 0, 1), (game.Ready, game.CurrentTurn, game.Difficulty));
		var gameUsers = await Sergio.GetFromJsonAsync<List<GameUser>>($"/api/games/{game.Id}/game-users");
		Assert.Equal([(SergioId, InGameRoles.Owner, 0), (MartaId, InGameRoles.Invited, 1), (Bot1Id, InGameRoles.Player, 2)],
			gameUsers.Select(o => (o.User.Id, o.Role, o.Order)));
		Assert.Single(await Marta.GetFromJsonAsync<List<Game>>("/api/users/me/games"));

		// Sergio already owns this running game. Marta owns none, so her attempt fails only on the
		// unknown id, with 404.
		await AssertRefused(await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Altra", playerIds = new[] { Bot1Id } }),
			HttpStatusCode.BadRequest, "YouAlreadyOwnRunningGameException");
		await AssertRefused(await Marta.PostAsJsonAsync("/api/games", new { displayName = "Altra", playerIds = new[] { "unknown" } }),
			HttpStatusCode.NotFound, "EntityNotFoundException");
	}

	[Fact]
	public async Task AcceptingStartsGameAndDecliningLeavesIt()
	{
		Game game = await StartGame(MartaId, Bot1Id);

		// Once started, each player holds one Junior perk from turn 0 and one message due at turn
		// 1 with multiplier 1, since difficulty is 1.
		Assert.Equal((true, 1), (game.Ready, game.CurrentTurn));
		Assert.All(game.GameUsers, o =>
		{
			Assert.Equal((0, ExperienceLevels.Junior), (Assert.Single(o.GameUserPerks).GrantedAtTurn, o.GameUserPerks[0].GrantedForLevel));
			Assert.Equal((1, 1), (Assert.Single(o.GameUserMessages).AtTurn, o.GameUserMessages[0].EffectsMultiplier));
		});
		Assert.Equal(InGameRoles.Player, game.GameUsers.Single(o => o.UserId == MartaId).Role);
		// The owner can't answer, Marta can't decline now that she is a player, and a user outside
		// the game gets 404.
		await AssertRefused(await Sergio.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = game.Id, accept = true }),
			HttpStatusCode.BadRequest, "OwnerCantAccepsOrDeclineGameException");
		await AssertRefused(await Marta.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = game.Id, accept = false }),
			HttpStatusCode.BadRequest, "NotInvitedException");
		Assert.Equal(InGameRoles.Player, (await Marta.GetFromJsonAsync<GameUser>($"/api/games/{game.Id}/current-user")).Role);

		HttpClient newcomer = await SignIn("auth0|newcomer", "Nuovo", "nuovo@mail.example");
		await AssertRefused(await newcomer.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = game.Id, accept = true }),
			HttpStatusCode.NotFound, "EntityNotFoundException");

		var created = await Marta.PostAsJsonAsync("/api/games", new { displayName = "Sua", playerIds = new[] { SergioId } });
		Game declined = await created.Content.ReadFromJsonAsync<Game>();
		(await Sergio.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = declined.Id, accept = false })).EnsureSuccessStatusCode();
		// Sergio's decline removes him and, with no invitations left, starts Marta's game with her
		// alone.
		declined = await GetGame(declined.Id);
		Assert.True(declined.Ready);
		Assert.Equal(MartaId, Assert.Single(declined.GameUsers).UserId);
	}

	[Fact]
	public async Task CancelledGameDisappears()
	{
		Game game = await StartGame(MartaId, Bot1Id);
		string gameUserId = game.GameUsers.Single(o => o.UserId == MartaId).Id;

		// Only the owner may cancel. Afterwards every read, turn and repeated cancel answers 404.
		await AssertRefused(await Marta.PostAsJsonAsync("/api/games/cancel", new { gameId = game.Id }), HttpStatusCode.BadRequest, "YouDontOwnThisGameException");
		(await Sergio.PostAsJsonAsync("/api/games/cancel", new { gameId = game.Id })).EnsureSuccessStatusCode();

		foreach (string path in new[] { $"/api/games/{game.Id}", $"/api/games/{game.Id}/game-users", $"/api/games/{game.Id}/current-user", $"/api/games/game-users/{gameUserId}/turn-result/1" })
		{
			Assert.Equal(HttpStatusCode.NotFound, (await Marta.GetAsync(path)).StatusCode);
		}
		Assert.Empty(await Marta.GetFromJsonAsync<List<Game>>("/api/users/me/games?includeOver=true"));
		await AssertRefused(await PlayTurn(Marta, game, MartaId), HttpStatusCode.NotFound, "EntityNotFoundException");
		await AssertRefused(await Sergio.PostAsJsonAsync("/api/games/cancel", new { gameId = game.Id }), HttpStatusCode.NotFound, "EntityNotFoundException");
		// This create would be refused if the cancelled game still counted as Sergio's running
		// game.
		await StartGame(Bot1Id);
	}

	[Fact]
	public async Task ReadsGameWithPlayersMessagesAndPerks()
	{
		Game game = await StartGame(MartaId, Bot1Id);

		Assert.Equal(["Sergio", "Marta", "Bot 1"], game.GameUsers.OrderBy(o => o.Order).Select(o => o.User.DisplayName));
		Assert.All(game.GameUsers, o => Assert.NotNull(o.GameUserMessages.Single().MessageType.DisplayName));
		Assert.All(game.GameUsers, o => Assert.NotNull(o.GameUserPerks.Single().PerkType.DisplayName));

		GameUser current = await Marta.GetFromJsonAsync<GameUser>($"/api/games/{game.Id}/current-user");
		Assert.Equal(MartaId, current.UserId);
		Assert.Single(current.GameUserMessages);
		Assert.Single(current.GameUserPerks);
	}

	[Fact]
	public async Task PlayingTurnsAppliesMessagesAndBotsCloseTheDay()
	{
		// A saving throw of 11 always fails with a zero modifier, so every message hits; the perk
		// costs 5 and doubles effects.
		await SetOnlyTypes(Message(savingThrow: 11, experience: 2, stamina: -4), Perk(cost: 5, multiplier: 2));
		Game game = await StartGame(MartaId, Bot1Id);

		(await PlayTurn(Sergio, game, SergioId, PerkOf(game, SergioId))).EnsureSuccessStatusCode();
		GameUser sergio = (await GetGame(game.Id)).GameUsers.Single(o => o.UserId == SergioId);
		// The perk doubles Sergio's message: stamina is 100 - 5 for the perk - 4x2 = 87,
		// aggravation 10 and boredom 6, while experience 2 isn't scaled. The bot hasn't played,
		// because Marta hasn't.
		Assert.Equal((10, 6, 100 - 5 - 8, 2, 1), (sergio.Aggravation, sergio.Boredom, sergio.Stamina, sergio.Experience, sergio.CurrentTurn));
		Assert.Equal(0, (await GetGame(game.Id)).GameUsers.Single(o => o.UserId == Bot1Id).CurrentTurn);

		var result = await Sergio.GetFromJsonAsync<PlayTurnResult>($"/api/games/game-users/{sergio.Id}/turn-result/1");
		Assert.True(Assert.Single(result.Messages).SavingThrowFailed);
		// No perk was granted at turn 1, so LeveledUpTo is null, and the day hasn't moved on yet.
		Assert.Equal((true, "test", false, (ExperienceLevels?)null), (result.PerkSucceeded, result.PerkType.DisplayName, result.NewDayStarted, result.LeveledUpTo));

		(await PlayTurn(Marta, game, MartaId)).EnsureSuccessStatusCode();
		game = await GetGame(game.Id);
		// Marta's play completes the humans, so the bot plays unscaled (aggravation 5, boredom 3,
		// stamina 96), and the next day deals two messages each at difficulty 2.
		Assert.Equal((2, 2, false), (game.CurrentTurn, game.Difficulty, game.Over));
		GameUser bot = game.GameUsers.Single(o => o.UserId == Bot1Id);
		Assert.Equal((5, 3, 96, 1), (bot.Aggravation, bot.Boredom, bot.Stamina, bot.CurrentTurn));
		Assert.All(game.GameUsers, o => Assert.Equal(2, o.GameUserMessages.Count(m => m.AtTurn == 2 && !m.Consumed)));
		Assert.True((await Sergio.GetFromJsonAsync<PlayTurnResult>($"/api/games/game-users/{sergio.Id}/turn-result/1")).NewDayStarted);
	}

	[Fact]
	public async Task PlayingTurnRefusals()
	{
		// Messages never hit and the perk costs all 100 stamina, so a player who uses it ends up
		// burned out.
		await SetOnlyTypes(Message(savingThrow: 1), Perk(cost: 100));
		var created = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds = new[] { MartaId, Bot1Id } });
		Game game = await GetGame((await created.Content.ReadFromJsonAsync<Game>()).Id);
		// The game can't be played until Marta accepts.
		await AssertRefused(await PlayTurn(Sergio, game, SergioId), HttpStatusCode.BadRequest, "GameNotReadyException");
		(await Marta.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = game.Id, accept = true })).EnsureSuccessStatusCode();
		game = await GetGame(game.Id);

		await AssertRefused(await Marta.PostAsJsonAsync("/api/games/play-turn", new { gameUserId = "unknown" }), HttpStatusCode.NotFound, "EntityNotFoundException");
		// Marta may neither play Sergio's seat nor use a perk held by Sergio.
		await AssertRefused(await PlayTurn(Marta, game, SergioId), HttpStatusCode.BadRequest, "NotYourTurnException");
		await AssertRefused(await PlayTurn(Marta, game, MartaId, PerkOf(game, SergioId)), HttpStatusCode.BadRequest, "CantUseThisPerkException");

		(await PlayTurn(Sergio, game, SergioId)).EnsureSuccessStatusCode();
		// A second play in the same turn is refused.
		await AssertRefused(await PlayTurn(Sergio, game, SergioId), HttpStatusCode.BadRequest, "NotYourTurnException");
		(await PlayTurn(Marta, game, MartaId, PerkOf(game, MartaId))).EnsureSuccessStatusCode();

		game = await GetGame(game.Id);
		Assert.Equal((2, false), (game.CurrentTurn, game.Over));
		// Marta burned herself out with the perk during turn 1.
		await AssertRefused(await PlayTurn(Marta, game, MartaId), HttpStatusCode.BadRequest, "BurnedOutException");

		(await PlayTurn(Sergio, game, SergioId, PerkOf(game, SergioId))).EnsureSuccessStatusCode();
		game = await GetGame(game.Id);
		// Sergio burning out too leaves no active human, so the game ends and the bot, the only
		// active player, wins.
		Assert.True(game.Over);
		Assert.True(game.GameUsers.Single(o => o.UserId == Bot1Id).Winner);
		await AssertRefused(await PlayTurn(Sergio, game, SergioId), HttpStatusCode.BadRequest, "GameOverException");
	}

	[Fact]
	public async Task SpentOrTooCostlyPerkIsRefused()
	{
		await SetOnlyTypes(Message(savingThrow: 1), Perk(cost: 10));
		Game game = await StartGame(MartaId, Bot1Id);
		string perk = PerkOf(game, SergioId);
		(await PlayTurn(Sergio, game, SergioId, perk)).EnsureSuccessStatusCode();
		(await PlayTurn(Marta, game, MartaId)).EnsureSuccessStatusCode();
		// A spent perk is refused, and so is one whose cost was raised to 1000, beyond any
		// stamina.
		await AssertRefused(await PlayTurn(Sergio, game, SergioId, perk), HttpStatusCode.BadRequest, "CantUseThisPerkException");

		PerkType perkType = game.GameUsers[0].GameUserPerks[0].PerkType;
		perkType.Cost = 1000;
		(await Sergio.PutAsJsonAsync($"/api/perk-types/{perkType.Id}", perkType)).EnsureSuccessStatusCode();
		await AssertRefused(await PlayTurn(Marta, game, MartaId, PerkOf(game, MartaId)), HttpStatusCode.BadRequest, "CantUseThisPerkException");
	}

	[Fact]
	public async Task LastActivePlayerWins()
	{
		await SetOnlyTypes(Message(savingThrow: 1), Perk(cost: 100));
		// This two-player game has no bots. Once Marta burns out, Sergio's play leaves one active
		// player, and he wins.
		Game game = await StartGame(MartaId);

		(await PlayTurn(Marta, game, MartaId, PerkOf(game, MartaId))).EnsureSuccessStatusCode();
		(await PlayTurn(Sergio, game, SergioId)).EnsureSuccessStatusCode();

		game = await GetGame(game.Id);
		Assert.True(game.Over);
		Assert.Equal([(SergioId, true), (MartaId, false)], game.GameUsers.OrderBy(o => o.Order).Select(o => (o.UserId, o.Winner)));
	}

	/// <summary>
	/// Sergio has one message due at turn 1, and a delay of 2 moves it to turn 3 with multiplier 3.
	/// The perk keeps it, forwards it, copies it to one or both others, or exchanges it; in an
	/// exchange, the message he receives is played at once.
	/// </summary>
	[Theory]
	[InlineData(ActionsOnQueue.None, 1, 0, 0)]
	[InlineData(ActionsOnQueue.ForwardToRandom, 0, 1, 0)]
	[InlineData(ActionsOnQueue.CopyToRandom, 1, 1, 0)]
	[InlineData(ActionsOnQueue.CopyToAll, 1, 2, 0)]
	[InlineData(ActionsOnQueue.ExchangeOneWithRandom, 0, 1, 1)]
	public async Task PerkActsOnQueueWithDelayAndMultiplier(ActionsOnQueue action, int mineDelayed, int othersDelayed, int mineConsumed)
	{
		await SetOnlyTypes(Message(savingThrow: 1), Perk(cost: 1, action, delay: 2, multiplier: 3));
		Game game = await StartGame(MartaId, Bot1Id);

		(await PlayTurn(Sergio, game, SergioId, PerkOf(game, SergioId))).EnsureSuccessStatusCode();

		game = await GetGame(game.Id);
		// Counts the unconsumed messages moved to turn 3 with multiplier 3, that is, those the
		// perk touched.
		int Delayed(GameUser gameUser) => gameUser.GameUserMessages.Count(o => o.AtTurn == 3 && o.EffectsMultiplier == 3 && !o.Consumed);
		GameUser sergio = game.GameUsers.Single(o => o.UserId == SergioId);
		Assert.Equal(mineDelayed, Delayed(sergio));
		Assert.Equal(othersDelayed, game.GameUsers.Where(o => o != sergio).Sum(Delayed));
		Assert.Equal(mineConsumed, sergio.GameUserMessages.Count(o => o.Consumed));
	}

	[Fact]
	public async Task ExperienceLevelsUpToFounderGrantingPerks()
	{
		// Experience 100 lifts Sergio straight to Founder, the cap, with one perk for each level
		// passed, reported as LeveledUpTo. Saving throw 1 never fails, so his stats stay
		// untouched.
		await SetOnlyTypes(Message(savingThrow: 1, experience: 100), Perk(cost: 1));
		Game game = await StartGame(MartaId, Bot1Id);

		(await PlayTurn(Sergio, game, SergioId)).EnsureSuccessStatusCode();

		GameUser sergio = (await GetGame(game.Id)).GameUsers.Single(o => o.UserId == SergioId);
		Assert.Equal((ExperienceLevels.Founder, 0, 0, 100), (sergio.Level, sergio.Aggravation, sergio.Boredom, sergio.Stamina));
		Assert.Equal([ExperienceLevels.MidSenior, ExperienceLevels.Senior, ExperienceLevels.Master, ExperienceLevels.Founder],
			sergio.GameUserPerks.Where(o => o.GrantedAtTurn == 1).Select(o => o.GrantedForLevel.Value).Order());
		var result = await Sergio.GetFromJsonAsync<PlayTurnResult>($"/api/games/game-users/{sergio.Id}/turn-result/1");
		Assert.Equal(ExperienceLevels.Founder, result.LeveledUpTo);
		Assert.False(Assert.Single(result.Messages).SavingThrowFailed);
	}
}
