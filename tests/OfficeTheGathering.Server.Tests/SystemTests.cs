/*
 * Runs end-to-end checks against the server built by the base class. They cover the seeded data
 * after startup, migration through the design-time context factory, the anonymous endpoints, user
 * sync on sign-in, user and game listings, administration of types and settings with its access
 * rules, how errors map to status codes, and hub broadcasts of game events. xUnit creates a new
 * class instance for each test, and each instance gets its own database file. The counts asserted
 * here therefore reflect only the seed plus that one test's own changes.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace OfficeTheGathering.Server.Tests;

public class SystemTests : ServerTestBase
{
	[Fact]
	public async Task StartAppliesMigrationWithSeeds()
	{
		// The seed holds 45 message types, 8 perk types and a single NoEmail setting stored as
		// "true".
		Assert.Equal(45, (await Sergio.GetFromJsonAsync<List<MessageType>>("/api/message-types")).Count);
		Assert.Equal(8, (await Sergio.GetFromJsonAsync<List<PerkType>>("/api/perk-types")).Count);
		Setting setting = Assert.Single(await Sergio.GetFromJsonAsync<List<Setting>>("/api/settings"));
		Assert.Equal(("NoEmail", "true"), (setting.Key, setting.StoredValue));
	}

	[Fact]
	public void EfToolAppliesMigrationThroughContextFactory()
	{
		using FullDbContext dbContext = new ContextFactory().CreateDbContext([]);
		dbContext.Database.OpenConnection();
		dbContext.Database.Migrate();
		// Six matches the six seeded users listed by display name in ListsUsersAndMyGames.
		Assert.Equal(6, dbContext.Users.Count());
	}

	[Fact]
	public async Task VersionAndHeartbeatAreAnonymous()
	{
		HttpClient anonymous = Factory.CreateClient();
		var version = await anonymous.GetAsync("/api/system/version");
		Assert.Equal("text/plain", version.Content.Headers.ContentType.MediaType);
		// The version comes back as plain text with the bare string, not as JSON.
		Assert.Equal("20260905.1", await version.Content.ReadAsStringAsync());
		Assert.Equal(HttpStatusCode.NoContent, (await anonymous.GetAsync("/api/system/heartbeat")).StatusCode);
	}

	[Fact]
	public async Task SignInCreatesOrUpdatesUserFromUserInfo()
	{
		// A client with no bearer header is refused before any user is created.
		Assert.Equal(HttpStatusCode.Unauthorized, (await Factory.CreateClient().PostAsync("/api/users/me", null)).StatusCode);

		// The email has surrounding spaces and capitals; the assertion below expects it stored
		// trimmed and lower-cased.
		HttpClient newcomer = await SignIn("auth0|newcomer", "Nuovo", " Nuovo@Mail.Example ");
		// Posting to /api/users/me a second time returns the stored user, whose role defaults to
		// member.
		User user = await (await newcomer.PostAsync("/api/users/me", null)).Content.ReadFromJsonAsync<User>();
		Assert.Equal(("auth0|newcomer", "Nuovo", "nuovo@mail.example", UserRoles.Member), (user.ProviderKey, user.DisplayName, user.Email, user.Role));

		var users = await Marta.GetFromJsonAsync<List<User>>("/api/users");
		Assert.Equal(UserRoles.Administrator, users.Single(o => o.Id == SergioId).Role);
		Assert.Equal(user.Id, users.Single(o => o.ProviderKey == "auth0|newcomer").Id);
	}

	[Fact]
	public async Task ListsUsersAndMyGames()
	{
		var users = await Marta.GetFromJsonAsync<List<User>>("/api/users");
		// The assertion compares sequences, so the users must come back in this order.
		Assert.Equal(["Bot 1", "Bot 2", "Bot 3", "Bot 4", "Marta", "Sergio"], users.Select(o => o.DisplayName));

		// With stamina -200 on the only message type, a single turn by the administrator leaves
		// the game over, as asserted below.
		await SetOnlyTypes(Message(savingThrow: 11, stamina: -200), Perk(cost: 1));
		Game game = await StartGame(Bot1Id);
		// The member is not a player in this game, and the administrator created it, so only the
		// administrator lists it.
		Assert.Empty(await Marta.GetFromJsonAsync<List<Game>>("/api/users/me/games"));
		Assert.Single(await Sergio.GetFromJsonAsync<List<Game>>("/api/users/me/games"));

		(await PlayTurn(Sergio, game, SergioId)).EnsureSuccessStatusCode();
		Assert.True((await GetGame(game.Id)).Over);
		Assert.Empty(await Sergio.GetFromJsonAsync<List<Game>>("/api/users/me/games"));
		// Games that are over are left out unless includeOver=true is passed.
		Assert.Single(await Sergio.GetFromJsonAsync<List<Game>>("/api/users/me/games?includeOver=true"));
	}

	[Fact]
	public async Task AdministersTypesAndSettings()
	{
		foreach (string path in new[] { "/api/settings", "/api/message-types", "/api/perk-types" })
		{
			// All three administration listings refuse the member with 403.
			Assert.Equal(HttpStatusCode.Forbidden, (await Marta.GetAsync(path)).StatusCode);
		}

		var created = await Sergio.PostAsJsonAsync("/api/perk-types", Perk(cost: 3, ActionsOnQueue.CopyToAll, delay: 2));
		string json = await created.Content.ReadAsStringAsync();
		// The server builds effectsSummary from the CopyToAll action and the delay of 2, and the
		// test checks it in the raw JSON text.
		Assert.Contains("\"effectsSummary\":\"I messaggi di questo turno vengono copiati a tutti i giocatori. Viene applicato un ritardo di 2 turni.\"", json);
		// JsonSerializerOptions.Web matches the camel-case property names that the API returns.
		PerkType perkType = System.Text.Json.JsonSerializer.Deserialize<PerkType>(json, System.Text.Json.JsonSerializerOptions.Web);

		perkType.Cost = 7;
		(await Sergio.PutAsJsonAsync($"/api/perk-types/{perkType.Id}", perkType)).EnsureSuccessStatusCode();
		Assert.Equal(7, (await Sergio.GetFromJsonAsync<PerkType>($"/api/perk-types/{perkType.Id}")).Cost);

		(await Sergio.DeleteAsync($"/api/perk-types/{perkType.Id}")).EnsureSuccessStatusCode();
		Assert.Equal(HttpStatusCode.NotFound, (await Sergio.GetAsync($"/api/perk-types/{perkType.Id}")).StatusCode);
		// The count is back to the seeded 8 because the created perk type was deleted.
		Assert.Equal(8, (await Sergio.GetFromJsonAsync<List<PerkType>>("/api/perk-types")).Count);

		Setting setting = (await Sergio.GetFromJsonAsync<List<Setting>>("/api/settings")).Single();
		setting.StoredValue = "false";
		(await Sergio.PutAsJsonAsync($"/api/settings/{setting.Id}", setting)).EnsureSuccessStatusCode();
		Assert.Equal("false", (await Sergio.GetFromJsonAsync<Setting>($"/api/settings/{setting.Id}")).StoredValue);
		(await Sergio.DeleteAsync($"/api/settings/{setting.Id}")).EnsureSuccessStatusCode();
		Assert.Empty(await Sergio.GetFromJsonAsync<List<Setting>>("/api/settings"));
	}

	[Fact]
	public async Task ErrorsBecomeStatusCodesWithReason()
	{
		var notFound = await Sergio.GetAsync("/api/games/unknown");
		Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
		// The reason phrase carries the exception type name, not only the status text.
		Assert.Contains("EntityNotFoundException", notFound.ReasonPhrase);

		var invalid = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "", playerIds = Array.Empty<string>() });
		Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
		Assert.Contains("must not be empty", invalid.ReasonPhrase);

		Setting noEmail = (await Sergio.GetFromJsonAsync<List<Setting>>("/api/settings")).Single();
		// After "yes" is stored in place of "true", creating a game with a human player fails with
		// 500 and only the generic reason phrase, unlike the two cases above.
		noEmail.StoredValue = "yes";
		(await Sergio.PutAsJsonAsync($"/api/settings/{noEmail.Id}", noEmail)).EnsureSuccessStatusCode();
		var failed = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds = new[] { MartaId } });
		Assert.Equal((HttpStatusCode.InternalServerError, "Internal Server Error"), (failed.StatusCode, failed.ReasonPhrase));
	}

	[Fact]
	public async Task HubBroadcastsGameEvents()
	{
		// The same claims as the member's sign-in, so the hub connects as that user.
		string token = await GetToken("auth0|<user-id-1>", "Marta", "marta@mail.example");
		var events = new ConcurrentQueue<string>();
		await using var hub = new HubConnectionBuilder()
			.WithUrl(new Uri(Factory.Server.BaseAddress, $"hub?access_token={token}"), options =>
			{
				// The handler comes from the test server, so hub traffic stays in memory. Long
				// polling is forced because it runs as plain HTTP requests through that handler.
				options.HttpMessageHandlerFactory = _ => Factory.Server.CreateHandler();
				options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
			})
			.Build();
		// Each event is recorded as its name plus the turn. A null turn leaves a trailing space,
		// as in "GameCreated ".
		hub.On<string, string, string, int?>("DigestWellKnownEvent", (name, gameId, gameUserId, turn) => events.Enqueue($"{name} {turn}"));
		await hub.StartAsync();

		Game game = await StartGame(Bot1Id);
		(await PlayTurn(Sergio, game, SergioId)).EnsureSuccessStatusCode();
		(await Sergio.PostAsJsonAsync("/api/games/cancel", new { gameId = game.Id })).EnsureSuccessStatusCode();

		// Exactly these five events, in this order, are expected from creating, playing and
		// canceling the game.
		string[] expected = ["GameCreated ", "GameReady ", "TurnPlayed 1", "TurnPlayed 1", "GameCanceled "];
		// Broadcasts arrive asynchronously, so the test polls up to 50 × 100 ms = 5 s until enough
		// events are queued, then compares them.
		for (int i = 0; i < 50 && events.Count < expected.Length; i++)
		{
			await Task.Delay(100);
		}
		Assert.Equal(expected, events);
	}
}
