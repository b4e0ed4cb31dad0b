/*
 * Gives each test a running server on its own temporary database file, signed in through a token
 * issuer that is started once per test process and shared by every test. InitializeAsync fills
 * Settings before it builds Factory, so the host gets the database path and the issuer address. It
 * then signs in two clients, a member and an administrator, and each sign-in registers its user on
 * the server. The helpers then drive the server only over its HTTP API: they replace the drawable
 * types, start and accept a game, and play turns, so all of them need InitializeAsync to have run
 * first. Test parallelization is off for the assembly, so no two tests run at the same time.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using OfficeTheGathering.Server.Database.Entities;
using OidcProvider;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OfficeTheGathering.Server.Tests;

/// <summary>
/// Runs the server as Program joins it, on a database of its own, signed in through the OIDC stand-in:
/// Marta as a member, Sergio as the administrator.
/// </summary>
public abstract class ServerTestBase : IAsyncLifetime
{
	public const string MartaId = "Ne38UXwHH9q2S7MYk2x-";
	public const string SergioId = "XyQyOz55FI7sBiOQr2fE";
	public const string Bot1Id = "XyQyOz55FI7sBiOQr2f1";

	/// <summary>
	/// Lazy runs the start only once, so every test instance awaits the same issuer. Port 0 lets
	/// the system pick a free port, and the address actually bound is read back from Urls after the
	/// start.
	/// </summary>
	static readonly Lazy<Task<string>> authority = new(async () =>
	{
		var app = OidcProviderStub.Create(["--urls", "http://127.0.0.1:0"]);
		await app.StartAsync();
		return app.Urls.First();
	});

	/// <summary>
	/// A new GUID for each instance gives each test its own database file, which DisposeAsync
	/// deletes.
	/// </summary>
	readonly string database = Path.Combine(Path.GetTempPath(), $"otg-{Guid.NewGuid():N}.db");
	/// <summary>
	/// The entries are applied when the host is first built, which happens during the sign-ins at
	/// the end of InitializeAsync.
	/// </summary>
	protected readonly Dictionary<string, string> Settings = new();
	protected WebApplicationFactory<Program> Factory;
	protected HttpClient Marta;
	protected HttpClient Sergio;

	public async Task InitializeAsync()
	{
		Settings["ConnectionStrings:DataBase"] = $"Filename={database}";
		Settings["Authentication:Oidc:Authority"] = await authority.Value;
		// UseSetting overrides the application's configuration for each key in Settings.
		Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
		{
			foreach (var setting in Settings)
			{
				builder.UseSetting(setting.Key, setting.Value);
			}
		});
		// The second sign-in passes the "administrator" role, and the first gets none.
		Marta = await SignIn("auth0|<user-id-1>", "Marta", "marta@mail.example");
		Sergio = await SignIn("auth0|<user-id-2>", "Sergio", "sergio@mail.example", "administrator");
	}

	public async Task DisposeAsync()
	{
		// The factory is disposed first, so the server is stopped before its database file is
		// removed.
		await Factory.DisposeAsync();
		File.Delete(database);
	}

	/// <summary>
	/// Posts the claims as form fields to the issuer's token endpoint and returns the access_token
	/// property of the JSON reply. The role is added, under the key "application/role", only when
	/// one is given.
	/// </summary>
	protected static async Task<string> GetToken(string sub, string name, string email, string role = null)
	{
		var form = new Dictionary<string, string> { ["sub"] = sub, ["name"] = name, ["email"] = email };
		if (role != null)
		{
			form["application/role"] = role;
		}
		using var http = new HttpClient();
		var response = await http.PostAsync($"{await authority.Value}/oauth/token", new FormUrlEncodedContent(form));
		return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString();
	}

	protected async Task<HttpClient> SignIn(string sub, string name, string email, string role = null)
	{
		// CreateClient gives a client whose requests go to the in-memory test server.
		HttpClient client = Factory.CreateClient();
		// The bearer token stays on the client, so every later request is made as this user.
		client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await GetToken(sub, name, email, role));
		(await client.PostAsync("/api/users/me", null)).EnsureSuccessStatusCode();
		return client;
	}

	/// <summary>
	/// Leaves the given message type and perk type the only ones that can be drawn
	/// </summary>
	protected async Task SetOnlyTypes(MessageType messageType, PerkType perkType)
	{
		// For both endpoints in turn, every existing type is deleted through the administrator
		// client and then the given one is posted, so it becomes the only type left.
		foreach (var (path, type) in new (string, object)[] { ("/api/message-types", messageType), ("/api/perk-types", perkType) })
		{
			foreach (var existing in await Sergio.GetFromJsonAsync<List<JsonElement>>(path))
			{
				(await Sergio.DeleteAsync($"{path}/{existing.GetProperty("id")}")).EnsureSuccessStatusCode();
			}
			(await Sergio.PostAsJsonAsync(path, type)).EnsureSuccessStatusCode();
		}
	}

	/// <summary>
	/// Aggravation 5, boredom 3 and quantity 1 are fixed; only saving throw, experience and stamina
	/// vary by test.
	/// </summary>
	protected static MessageType Message(int savingThrow, int experience = 1, int stamina = 0) => new()
	{
		DisplayName = "test", SavingThrow = savingThrow, Experience = experience, Aggravation = 5, Boredom = 3, Stamina = stamina, Quantity = 1
	};

	/// <summary>
	/// Only cost, queue action, delay and effects multiplier vary; quantity is always 1.
	/// </summary>
	protected static PerkType Perk(int cost, ActionsOnQueue action = ActionsOnQueue.None, int delay = 0, double multiplier = 1) => new()
	{
		DisplayName = "test", Description = "test", Cost = cost, Quantity = 1, ActionOnQueue = action, DelayOnQueue = delay, EffectsMultiplier = multiplier
	};

	/// <summary>
	/// Sergio creates a game with the given players; every invited human accepts
	/// </summary>
	protected async Task<Game> StartGame(params string[] playerIds)
	{
		var response = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds });
		Game game = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Game>();
		// Only the member client is made to accept. The game is read again afterwards, so the
		// returned state includes that acceptance.
		if (playerIds.Contains(MartaId))
		{
			(await Marta.PostAsJsonAsync("/api/games/accept-or-decline", new { gameId = game.Id, accept = true })).EnsureSuccessStatusCode();
		}
		return await GetGame(game.Id);
	}

	protected async Task<Game> GetGame(string id) => await Sergio.GetFromJsonAsync<Game>($"/api/games/{id}");

	protected static async Task<HttpResponseMessage> PlayTurn(HttpClient client, Game game, string userId, string gameUserPerkId = null)
	{
		// Single throws unless the user appears exactly once among the game's users.
		string gameUserId = game.GameUsers.Single(o => o.UserId == userId).Id;
		return await client.PostAsJsonAsync("/api/games/play-turn", new { gameUserId, gameUserPerkId });
	}

	/// <summary>
	/// Returns the first perk not yet spent, and throws if every perk of that user is spent.
	/// </summary>
	protected static string PerkOf(Game game, string userId) => game.GameUsers.Single(o => o.UserId == userId).GameUserPerks.First(o => !o.Spent).Id;
}
