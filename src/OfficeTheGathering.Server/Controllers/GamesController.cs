/*
 * Exposes game play over HTTP to any signed-in user. Each action passes its route values or body
 * parameters straight to GamesService and relays what comes back. Reads return the service's
 * result as the response body. Cancel, accept-or-decline and play-turn return an empty 200 once
 * the service call finishes without throwing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Models;
using OfficeTheGathering.Server.Services;

namespace OfficeTheGathering.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/games")]
public class GamesController : ControllerBase
{
    /// <summary>
    /// This service holds all the game logic; the controller adds only routing and authorization.
    /// </summary>
    private readonly GamesService _gamesService;

    public GamesController(GamesService _gamesService)
    {
        this._gamesService = _gamesService;
    }

    [HttpGet("{id}")]
    public async Task<ActionResult<Game>> GetFullGameModel(string id)
    {
        return await _gamesService.GetFullGameModel(id);
    }

    [HttpGet("{id}/game-users")]
    public async Task<ActionResult<List<GameUser>>> GetGameUsers(string id)
    {
        return await _gamesService.GetGameUsers(id);
    }

    [HttpPost]
    public async Task<ActionResult<Game>> CreateGame(CreateGameParameters parameters)
    {
        return await _gamesService.CreateGame(parameters);
    }

    [HttpPost("cancel")]
    public async Task<IActionResult> CancelGame(CancelGameParameters parameters)
    {
        await _gamesService.CancelGame(parameters);
        return Ok();
    }

    [HttpPost("accept-or-decline")]
    public async Task<IActionResult> AcceptOrDeclineGame(AcceptOrDeclineGameParameters parameters)
    {
        await _gamesService.AcceptOrDeclineGame(parameters);
        return Ok();
    }

    /// <summary>
    /// Only the game id is passed, with no user id, so the service decides which player counts as
    /// current.
    /// </summary>
    [HttpGet("{gameId}/current-user")]
    public async Task<ActionResult<GameUser>> GetCurrentGameUser(string gameId)
    {
        return await _gamesService.GetCurrentGameUser(gameId);
    }

    [HttpPost("play-turn")]
    public async Task<IActionResult> PlayCurrentTurn(PlayTurnParameters parameters)
    {
        await _gamesService.PlayCurrentTurn(parameters);
        return Ok();
    }

    /// <summary>
    /// turn binds as an int, so with [ApiController] a non-numeric segment fails model validation
    /// and gets a 400 before the service runs.
    /// </summary>
    [HttpGet("game-users/{gameUserId}/turn-result/{turn}")]
    public async Task<ActionResult<PlayTurnResult>> GetTurnResult(string gameUserId, int turn)
    {
        return await _gamesService.GetTurnResult(gameUserId, turn);
    }
}
