/*
 * Runs a game from creation to its end. Creating a game invites the human players and adds bots,
 * and once nobody is still invited the game starts: each player gets a perk and the first day's
 * messages are dealt. On a turn a player may spend a perk and then plays the messages due. After
 * every active human has played, the bots play and either the game ends or a harder day is dealt.
 * Each operation saves once, and SignalR events and invitation emails follow that save.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Exceptions;
using OfficeTheGathering.Server.Models;
using OfficeTheGathering.Server.Models.EmailTemplates;

namespace OfficeTheGathering.Server.Services;

public class GamesService
{
	FullDbContext dbContext;
	ProviderIdentityService _identityService;
	IHubContext<WebSocketHub> _hubContext;
	EmailSenderService _emailSenderService;

	public GamesService(
		FullDbContext _dbContext,
		ProviderIdentityService _identityService,
		IHubContext<WebSocketHub> _hubContext,
		EmailSenderService _emailSenderService)
	{
		this.dbContext = _dbContext;
		this._identityService = _identityService;
		this._hubContext = _hubContext;
		this._emailSenderService = _emailSenderService;
	}

	private IQueryable<GameUser> GameUsersWithDetails => dbContext.GameUsers
		.Include(o => o.Game)
		.Include(o => o.User)
		.Include(o => o.GameUserMessages).ThenInclude(o => o.MessageType)
		.Include(o => o.GameUserPerks).ThenInclude(o => o.PerkType);

	private async Task<User> GetCurrentUser()
	{
		return await dbContext.Users.FirstOrDefaultAsync(o => o.ProviderKey == _identityService.CurrentIdentifier) ??
			throw new EntityNotFoundException();
	}

	private static bool IsActive(GameUser gameUser) => !gameUser.BurnedOut;

	private static bool IsBot(GameUser gameUser) => gameUser.User.Role == UserRoles.Bot;

	/// <summary>
	/// Weighted pick: the roll lies between 0 and the total quantity minus one, and each item
	/// covers as many values as its quantity. With quantities 3 and 1, rolls 0 to 2 pick the first
	/// item and roll 3 picks the second. An empty list throws from Last, and all-zero quantities
	/// return the last item.
	/// </summary>
	private static T Draw<T>(List<T> items, Func<T, int> quantity)
	{
		int roll = Random.Shared.Next(items.Sum(quantity));
		foreach (T item in items)
		{
			roll -= quantity(item);
			if (roll < 0)
			{
				return item;
			}
		}
		return items.Last();
	}

	private static T PickRandom<T>(List<T> items) => items[Random.Shared.Next(items.Count)];

	private void GrantPerk(GameUser gameUser, List<PerkType> perkTypes, int turn, ExperienceLevels level)
	{
		PerkType perkType = Draw(perkTypes, o => o.Quantity);
		dbContext.GameUserPerks.Add(new GameUserPerk { PerkType = perkType, GameUser = gameUser, GrantedAtTurn = turn, GrantedForLevel = level });
	}

	private GameUserMessage AddMessage(GameUser gameUser, MessageType messageType, int atTurn, int effectsMultiplier)
	{
		var message = new GameUserMessage { MessageType = messageType, GameUser = gameUser, AtTurn = atTurn, EffectsMultiplier = effectsMultiplier };
		dbContext.GameUserMessages.Add(message);
		return message;
	}

	/// <summary>
	/// Each active player gets Difficulty messages, each drawn by Quantity weight, due now and with
	/// multiplier 1; burned-out players get none.
	/// </summary>
	private async Task DealDay(Game game)
	{
		var messageTypes = await dbContext.MessageTypes.ToListAsync();
		foreach (GameUser gameUser in game.GameUsers.Where(IsActive))
		{
			for (int i = 0; i < game.Difficulty; i++)
			{
				AddMessage(gameUser, Draw(messageTypes, o => o.Quantity), game.CurrentTurn, 1);
			}
		}
	}

	/// <summary>
	/// Sets turn 1, gives every player one Junior perk recorded at turn 0, then deals the first
	/// day; nothing is saved here, the caller saves.
	/// </summary>
	private async Task StartGame(Game game)
	{
		game.Ready = true;
		game.CurrentTurn = 1;
		var perkTypes = await dbContext.PerkTypes.ToListAsync();
		foreach (GameUser gameUser in game.GameUsers)
		{
			GrantPerk(gameUser, perkTypes, 0, ExperienceLevels.Junior);
		}
		await DealDay(game);
	}

	public async Task<Game> CreateGame(CreateGameParameters parameters)
	{
		User currentUser = await GetCurrentUser();
		if (await dbContext.Games.AnyAsync(o => !o.Over && o.GameUsers.Any(g => g.UserId == currentUser.Id && g.Role == InGameRoles.Owner)))
		{
			throw new YouAlreadyOwnRunningGameException();
		}

		var game = new Game { DisplayName = parameters.DisplayName, Difficulty = 1, CurrentTurn = 0 };
		game.ValidateOrThrow();
		game.GameUsers.Add(new GameUser { User = currentUser, Role = InGameRoles.Owner, Order = 0 });

		// Ids already in the game, including the caller's own, are skipped, so duplicates are
		// harmless, and an unknown id throws EntityNotFoundException. Bots join as players, humans
		// as invited, and Order follows the list: the owner is 0, then 1, 2.
		foreach (string playerId in parameters.PlayerIds ?? [])
		{
			if (game.GameUsers.Any(o => o.User.Id == playerId))
			{
				continue;
			}
			User user = await dbContext.Users.FirstOrDefaultAsync(o => o.Id == playerId) ?? throw new EntityNotFoundException();
			game.GameUsers.Add(new GameUser
			{
				User = user,
				Role = user.Role == UserRoles.Bot ? InGameRoles.Player : InGameRoles.Invited,
				Order = game.GameUsers.Count
			});
		}

		await dbContext.Games.AddAsync(game);
		// With nobody invited, for example when only bots are listed, the game starts before the
		// single save.
		if (!game.GameUsers.Any(o => o.Role == InGameRoles.Invited))
		{
			await StartGame(game);
		}
		await dbContext.SaveChangesAsync();

		await _hubContext.BroadcastEvent(WellKnownEvents.GameCreated, game.Id);
		if (game.Ready)
		{
			await _hubContext.BroadcastEvent(WellKnownEvents.GameReady, game.Id);
		}

		foreach (GameUser invited in game.GameUsers.Where(o => o.Role == InGameRoles.Invited))
		{
			await _emailSenderService.SendAsync(invited.User.Email, new InviteToGame
			{
				InvitingUserDisplayName = currentUser.DisplayName,
				InvitedUserDisplayName = invited.User.DisplayName,
				GameDisplayName = game.DisplayName
			});
		}

		return game;
	}

	public async Task AcceptOrDeclineGame(AcceptOrDeclineGameParameters parameters)
	{
		User currentUser = await GetCurrentUser();
		Game game = await dbContext.Games.Include(o => o.GameUsers).FirstOrDefaultAsync(o => o.Id == parameters.GameId) ??
			throw new EntityNotFoundException();
		GameUser gameUser = game.GameUsers.FirstOrDefault(o => o.UserId == currentUser.Id) ?? throw new EntityNotFoundException();

		// The owner can neither accept nor decline. Only an invited player may decline, while
		// accepting from any other non-owner role simply sets Player.
		if (gameUser.Role == InGameRoles.Owner)
		{
			throw new OwnerCantAccepsOrDeclineGameException();
		}
		if (!parameters.Accept && gameUser.Role != InGameRoles.Invited)
		{
			throw new NotInvitedException();
		}

		if (parameters.Accept)
		{
			gameUser.Role = InGameRoles.Player;
		}
		else
		{
			game.GameUsers.Remove(gameUser);
			dbContext.GameUsers.Remove(gameUser);
		}

		// Checking Ready keeps the game from starting again when a player accepts after it has
		// begun. A decline by the last invited player also starts the game, even if only the owner
		// remains.
		bool starting = !game.Ready && !game.GameUsers.Any(o => o.Role == InGameRoles.Invited);
		if (starting)
		{
			await StartGame(game);
		}
		await dbContext.SaveChangesAsync();

		if (starting)
		{
			await _hubContext.BroadcastEvent(WellKnownEvents.GameReady, game.Id);
		}
	}

	public async Task CancelGame(CancelGameParameters parameters)
	{
		User currentUser = await GetCurrentUser();
		Game game = await dbContext.Games.Include(o => o.GameUsers).FirstOrDefaultAsync(o => o.Id == parameters.GameId) ??
			throw new EntityNotFoundException();

		// Only the owner may cancel; cancelling is a soft delete, whether or not the game is over.
		if (!game.GameUsers.Any(o => o.UserId == currentUser.Id && o.Role == InGameRoles.Owner))
		{
			throw new YouDontOwnThisGameException();
		}

		game.IsDeleted = true;
		await dbContext.SaveChangesAsync();
		await _hubContext.BroadcastEvent(WellKnownEvents.GameCanceled, game.Id);
	}

	public async Task<Game> GetFullGameModel(string id)
	{
		return await dbContext.Games
			.Include(o => o.GameUsers).ThenInclude(o => o.User)
			.Include(o => o.GameUsers).ThenInclude(o => o.GameUserMessages).ThenInclude(o => o.MessageType)
			.Include(o => o.GameUsers).ThenInclude(o => o.GameUserPerks).ThenInclude(o => o.PerkType)
			.FirstOrDefaultAsync(o => o.Id == id) ?? throw new EntityNotFoundException();
	}

	public async Task<List<GameUser>> GetGameUsers(string id)
	{
		Game game = await dbContext.Games.Include(o => o.GameUsers).ThenInclude(o => o.User).FirstOrDefaultAsync(o => o.Id == id) ??
			throw new EntityNotFoundException();
		return game.GameUsers.OrderBy(o => o.Order).ToList();
	}

	public async Task<GameUser> GetCurrentGameUser(string gameId)
	{
		User currentUser = await GetCurrentUser();
		return await GameUsersWithDetails.FirstOrDefaultAsync(o => o.GameId == gameId && o.UserId == currentUser.Id) ??
			throw new EntityNotFoundException();
	}

	public async Task PlayCurrentTurn(PlayTurnParameters parameters)
	{
		// The player row is loaded first for its game id. Loading the full game afterwards through
		// the same context also fills this tracked player's messages and perks, which the perk
		// lookup below reads.
		GameUser gameUser = await dbContext.GameUsers.Include(o => o.Game).FirstOrDefaultAsync(o => o.Id == parameters.GameUserId) ??
			throw new EntityNotFoundException();
		User currentUser = await GetCurrentUser();
		Game game = await GetFullGameModel(gameUser.GameId);
		int turn = game.CurrentTurn;

		if (gameUser.UserId != currentUser.Id)
		{
			throw new NotYourTurnException();
		}
		if (!game.Ready)
		{
			throw new GameNotReadyException();
		}
		if (game.Over)
		{
			throw new GameOverException();
		}
		if (gameUser.BurnedOut)
		{
			throw new BurnedOutException();
		}
		if (gameUser.CurrentTurn == turn)
		{
			throw new NotYourTurnException();
		}

		var perkTypes = await dbContext.PerkTypes.ToListAsync();
		var played = new List<GameUser> { gameUser };

		if (!string.IsNullOrEmpty(parameters.GameUserPerkId))
		{
			// The perk must be one of this player's, must be unspent, and must cost no more than
			// the current stamina.
			GameUserPerk perk = gameUser.GameUserPerks.FirstOrDefault(o => o.Id == parameters.GameUserPerkId);
			if (perk is null || perk.Spent || perk.PerkType.Cost > gameUser.Stamina)
			{
				throw new CantUseThisPerkException();
			}
			UsePerk(game, gameUser, perk, turn);
		}

		PlayMessages(gameUser, perkTypes, turn);

		var activePlayers = game.GameUsers.Where(IsActive).ToList();
		// All is true on an empty list, so once the last active human burns out the day closes at
		// once. Bots play only after every active human has played this turn.
		if (activePlayers.Where(o => !IsBot(o)).All(o => o.CurrentTurn == turn))
		{
			foreach (GameUser bot in activePlayers.Where(IsBot))
			{
				PlayMessages(bot, perkTypes, turn);
				played.Add(bot);
			}

			activePlayers = game.GameUsers.Where(IsActive).ToList();
			// The game ends when no active human remains, or when a game with more than one player
			// is down to one active player, who wins. If nobody is active, there is no winner.
			// Otherwise the next day raises Difficulty and deals that many messages to each active
			// player.
			if (!activePlayers.Any(o => !IsBot(o)) || (activePlayers.Count == 1 && game.GameUsers.Count > 1))
			{
				game.Over = true;
				if (activePlayers.Count == 1)
				{
					activePlayers[0].Winner = true;
				}
			}
			else
			{
				game.CurrentTurn++;
				game.Difficulty++;
				await DealDay(game);
			}
		}

		await dbContext.SaveChangesAsync();

		foreach (GameUser player in played)
		{
			await _hubContext.BroadcastEvent(WellKnownEvents.TurnPlayed, game.Id, player.Id, turn);
		}
	}

	/// <summary>
	/// The cost is paid and the perk spent even when the roll fails. The roll runs from 1 to 100,
	/// so a SuccessChance of 100 always succeeds and 0 never does.
	/// </summary>
	private void UsePerk(Game game, GameUser gameUser, GameUserPerk perk, int turn)
	{
		perk.Spent = true;
		perk.AtTurn = turn;
		gameUser.Stamina -= perk.PerkType.Cost;
		perk.Success = Random.Shared.Next(1, 101) <= perk.PerkType.SuccessChance;
		if (perk.Success != true)
		{
			return;
		}

		// The queue holds this player's unconsumed messages due by this turn. The affected list
		// starts as that queue and gathers any copies, and all of them take the perk's delay and
		// multiplier below.
		var queue = gameUser.GameUserMessages.Where(o => !o.Consumed && o.AtTurn <= turn).ToList();
		var others = game.GameUsers.Where(o => o != gameUser && IsActive(o)).ToList();
		var affected = new List<GameUserMessage>(queue);

		if (others.Count > 0)
		{
			switch (perk.PerkType.ActionOnQueue)
			{
				case ActionsOnQueue.ForwardToRandom:
					queue.ForEach(o => o.GameUser = PickRandom(others));
					break;
				case ActionsOnQueue.CopyToRandom:
					affected.AddRange(queue.Select(o => AddMessage(PickRandom(others), o.MessageType, o.AtTurn, o.EffectsMultiplier)));
					break;
				case ActionsOnQueue.CopyToAll:
					affected.AddRange(queue.SelectMany(o => others.Select(other => AddMessage(other, o.MessageType, o.AtTurn, o.EffectsMultiplier))));
					break;
				case ActionsOnQueue.ExchangeOneWithRandom:
					// Swaps one random message each way. The message received isn't in the
					// affected list, so it keeps its due turn and is played this same turn.
					GameUser other = PickRandom(others);
					var theirs = other.GameUserMessages.Where(o => !o.Consumed && o.AtTurn <= turn).ToList();
					if (queue.Count > 0 && theirs.Count > 0)
					{
						PickRandom(queue).GameUser = other;
						PickRandom(theirs).GameUser = gameUser;
					}
					break;
			}
			// DetectChanges moves the reassigned messages between the players' message collections
			// now, so PlayMessages won't play a message this player just gave away.
			dbContext.ChangeTracker.DetectChanges();
		}

		foreach (GameUserMessage message in affected)
		{
			// The delay and multiplier replace the old values: with delay 2 at turn 1, a message
			// falls due at turn 3 with the perk's multiplier.
			message.AtTurn = turn + perk.PerkType.DelayOnQueue;
			message.EffectsMultiplier = (int)perk.PerkType.EffectsMultiplier;
		}
	}

	private void PlayMessages(GameUser gameUser, List<PerkType> perkTypes, int turn)
	{
		// Takes a snapshot of the due messages. Each is consumed and stamped with this turn, even
		// if it fell due earlier, so GetTurnResult finds it under the turn it was played.
		foreach (GameUserMessage message in gameUser.GameUserMessages.Where(o => !o.Consumed && o.AtTurn <= turn).ToList())
		{
			message.Consumed = true;
			message.AtTurn = turn;
			// Rolls 1 to 10 plus the player's modifier, and a total below SavingThrow means the
			// message hits. With a zero modifier, a SavingThrow of 11 always hits and 1 never
			// does. Effects scale by the multiplier, while experience is gained either way and
			// unscaled.
			if (Random.Shared.Next(1, 11) + gameUser.SavingThrowModifier < message.MessageType.SavingThrow)
			{
				message.SavingThrowFailed = true;
				gameUser.Aggravation += message.MessageType.Aggravation * message.EffectsMultiplier;
				gameUser.Boredom += message.MessageType.Boredom * message.EffectsMultiplier;
				gameUser.Stamina += message.MessageType.Stamina * message.EffectsMultiplier;
			}
			gameUser.Experience += message.MessageType.Experience;
		}

		// The level is experience divided by 20, capped at Founder, and it rises one step at a
		// time with one perk per step; 45 experience gives level value 2.
		var level = (ExperienceLevels)Math.Min(gameUser.Experience / 20, (int)ExperienceLevels.Founder);
		while (gameUser.Level < level)
		{
			gameUser.Level++;
			GrantPerk(gameUser, perkTypes, turn, gameUser.Level);
		}

		gameUser.CurrentTurn = turn;
	}

	public async Task<PlayTurnResult> GetTurnResult(string gameUserId, int turn)
	{
		GameUser gameUser = await GameUsersWithDetails.FirstOrDefaultAsync(o => o.Id == gameUserId) ?? throw new EntityNotFoundException();
		// LeveledUpTo is the highest level among perks granted this turn, or null when none were.
		// NewDayStarted is true once the game has moved past this turn.
		var result = new PlayTurnResult
		{
			GameUser = gameUser,
			Messages = gameUser.GameUserMessages.Where(o => o.Consumed && o.AtTurn == turn).ToList(),
			LeveledUpTo = gameUser.GameUserPerks.Where(o => o.GrantedAtTurn == turn).Max(o => o.GrantedForLevel),
			NewDayStarted = gameUser.Game.CurrentTurn > turn
		};

		GameUserPerk perk = gameUser.GameUserPerks.FirstOrDefault(o => o.Spent && o.AtTurn == turn);
		if (perk != null)
		{
			result.PerkType = perk.PerkType;
			result.PerkSucceeded = perk.Success;
		}

		return result;
	}
}
