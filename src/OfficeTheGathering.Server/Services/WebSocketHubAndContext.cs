/*
 * Declares an authorized SignalR hub that raises NewConnection when a client connects. It also
 * adds a helper that pushes a named event to every connected client.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace OfficeTheGathering.Server.Services;

[Authorize]
public class WebSocketHub : Hub
{
	public event EventHandler<EventArgs> NewConnection;

	public override Task OnConnectedAsync()
	{
		// The event is raised before the base connection handling runs.
		this.NewConnection?.Invoke(this, EventArgs.Empty);
		return base.OnConnectedAsync();
	}
}

public static class WebSocketHubContextExtensions
{
	public static Task BroadcastEvent(this IHubContext<WebSocketHub> hub,
		WellKnownEvents wellKnownEvent, string gameId = null, string gameUserId = null, int? turn = null)
	{
		// The message goes to all clients, not just a game's players. Clients receive the event
		// name as a string, then the game id, the game user id and the turn, in that order, and
		// any of the last three may be null.
		return hub.Clients.All.SendAsync(
			"DigestWellKnownEvent", wellKnownEvent.ToString(), gameId, gameUserId, turn);
	}
}
