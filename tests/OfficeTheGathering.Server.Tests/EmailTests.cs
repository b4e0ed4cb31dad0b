/*
 * Checks invitation emails against a local SMTP server. The fixture starts the server over TLS
 * with a fresh self-signed certificate on a free loopback port and points the app's first SMTP
 * entry at it. The receiver records each recipient together with whether the connection was
 * secure.
 */
using OfficeTheGathering.Server.Database.Entities;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using System.Buffers;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

// SmtpClient checks the server's certificate through ServicePointManager: the tests trust only their own
#pragma warning disable SYSLIB0014

namespace OfficeTheGathering.Server.Tests;

public class EmailTests : ServerTestBase, IDisposable
{
	/// <summary>
	/// Keeps only each recipient address paired with whether the session ran over TLS, and accepts
	/// every message.
	/// </summary>
	class Receiver : MessageStore
	{
		public readonly ConcurrentQueue<(string, bool)> Recipients = new();

		public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
		{
			foreach (var mailbox in transaction.To)
			{
				Recipients.Enqueue(($"{mailbox.User}@{mailbox.Host}", context.Pipe.IsSecure));
			}
			return Task.FromResult(SmtpResponse.Ok);
		}
	}

	readonly Receiver receiver = new();
	readonly CancellationTokenSource stop = new();

	public EmailTests()
	{
		// Binding to port 0 lets the system pick a free port, which is read and then released for
		// the SMTP server to bind.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();

		X509Certificate2 certificate = new CertificateRequest("CN=localhost", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
			.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
		// The callback is process-wide and accepts only a certificate whose hash matches the one
		// generated here.
		ServicePointManager.ServerCertificateValidationCallback = (_, presented, _, _) => presented.GetCertHashString() == certificate.GetCertHashString();

		var serviceProvider = new SmtpServer.ComponentModel.ServiceProvider();
		serviceProvider.Add(receiver);
		// The server starts without being awaited and runs until Dispose cancels the token.
		_ = new SmtpServer.SmtpServer(new SmtpServerOptionsBuilder().ServerName("localhost").Endpoint(b => b.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate)).Build(), serviceProvider).StartAsync(stop.Token);
		Settings["SmtpSettings:0:Host"] = "127.0.0.1";
		Settings["SmtpSettings:0:Port"] = port.ToString();
	}

	public void Dispose()
	{
		stop.Cancel();
		// Clears the process-wide callback so later tests don't inherit it.
		ServicePointManager.ServerCertificateValidationCallback = null;
	}

	[Fact]
	public async Task InvitationsAreMailedOverTlsToHumansUnlessNoEmail()
	{
		// Before NoEmail is turned off, creating the game mails nobody. The game is then cancelled
		// because Sergio may own only one running game.
		var created = await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds = new[] { MartaId, Bot1Id } });
		(await Sergio.PostAsJsonAsync("/api/games/cancel", new { gameId = (await created.Content.ReadFromJsonAsync<Game>()).Id })).EnsureSuccessStatusCode();
		Assert.Empty(receiver.Recipients);

		Setting noEmail = (await Sergio.GetFromJsonAsync<List<Setting>>("/api/settings")).Single(o => o.Key == "NoEmail");
		noEmail.StoredValue = "false";
		(await Sergio.PutAsJsonAsync($"/api/settings/{noEmail.Id}", noEmail)).EnsureSuccessStatusCode();

		(await Sergio.PostAsJsonAsync("/api/games", new { displayName = "Partita", playerIds = new[] { MartaId, Bot1Id } })).EnsureSuccessStatusCode();
		// Only Marta is mailed, and over TLS: the bot joins as a player and is never invited.
		Assert.Equal([("marta@mail.example", true)], receiver.Recipients);
	}
}
