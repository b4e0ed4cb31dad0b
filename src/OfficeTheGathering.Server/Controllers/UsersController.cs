/*
 * Endpoints for any signed-in caller: the caller's own User record, the caller's games, and the
 * full user list. Each is delegated to UsersService.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Services;

namespace OfficeTheGathering.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/users")]
public class UsersController : ControllerBase
{
    private readonly UsersService _usersService;

    public UsersController(UsersService _usersService)
    {
        this._usersService = _usersService;
    }

    [HttpPost("me")]
    public async Task<ActionResult<User>> EnsureUserForCurrentIdentity()
    {
        return await _usersService.EnsureUserForCurrentIdentityAsync();
    }

    [HttpGet("me/games")]
    public async Task<ActionResult<List<Game>>> GetCurrentUserGames(bool includeOver = false)
    {
        return await _usersService.GetCurrentUserGames(includeOver);
    }

    /// <summary>
    /// This needs only authentication, not the administrator role, because the class-level
    /// [Authorize] names no roles.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<List<User>>> GetAllUsers()
    {
        return await _usersService.GetAllUsersAsync();
    }
}
