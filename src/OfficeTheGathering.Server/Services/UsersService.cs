/*
 * Maps the signed-in identity to stored User rows and lists users and games.
 * EnsureUserForCurrentIdentityAsync reads the provider's UserInfo claims and looks for a user with
 * the same provider key. It then passes the values to EnsureUserAsync, which creates or updates
 * the row and saves it. GetCurrentUser and GetCurrentUserGames depend on that row already existing
 * for the current identifier.
 */
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace OfficeTheGathering.Server.Services;

public class UsersService
{
	FullDbContext dbContext;
	ProviderIdentityService _identityService;

	private User GetCurrentUser()
	{
		if (!string.IsNullOrEmpty(_identityService.CurrentIdentifier))
		{
			// First throws when no user has this provider key, so a row must exist before the
			// current user is looked up.
			return dbContext.Users.First(o => o.ProviderKey == _identityService.CurrentIdentifier);
		}

		return null;
	}

	public UsersService(FullDbContext _dbContext, ProviderIdentityService _identityService)
	{
		this.dbContext = _dbContext;
		this._identityService = _identityService;
	}

	public async Task<List<User>> GetAllUsersAsync()
	{
		return await dbContext.Users.OrderBy(o => o.DisplayName).ToListAsync();
	}

	public async Task<User> EnsureUserForCurrentIdentityAsync()
	{
		var userInfo = await _identityService.GetUserInfo();

		// Each field tries the standard claim type first and the short OIDC name second. Any field
		// may end up null.
		string providerKey = userInfo?.FindFirst(ClaimTypes.NameIdentifier)?.Value ??
			userInfo?.FindFirst("sub")?.Value;
		string email = userInfo?.FindFirst(ClaimTypes.Email)?.Value ??
			userInfo?.FindFirst("email")?.Value;
		string displayName = userInfo?.FindFirst(ClaimTypes.Name)?.Value ??
			userInfo?.FindFirst("name")?.Value;
		// Only the exact value "administrator" yields Administrator. Because the role is rewritten
		// on every call, a user whose claim changes goes back to Member.
		string roleClaim = userInfo?.FindFirst("application/role")?.Value;
		var user = dbContext.Users.FirstOrDefault(o => o.ProviderKey == providerKey);

		EnsureUserParameters parameters = new EnsureUserParameters()
		{
			Id = user?.Id,
			ProviderKey = providerKey,
			Email = email?.ToLower()?.Trim(),
			DisplayName = displayName,
			Role = (roleClaim == "administrator" ? UserRoles.Administrator : UserRoles.Member)
		};

		return await EnsureUserAsync(parameters);
	}

	public async Task<User> EnsureUserAsync(EnsureUserParameters parameters)
	{
		User user;

		// With an id, the user must exist or an ArgumentException is thrown. Without one, a new
		// user is added to the context before its fields are set, and the single save below
		// inserts it.
		if (!string.IsNullOrEmpty(parameters.Id))
		{
			user = dbContext.Users.FirstOrDefault(o => o.Id == parameters.Id) ??
				throw new ArgumentException($"'{parameters.Id}' does not identify a user.");
		}
		else
		{
			user = new User();
			await dbContext.Users.AddAsync(user);
		}

		// Every field is overwritten, including with null, so missing claims clear stored values.
		user.ProviderKey = parameters.ProviderKey;
		user.Email = parameters.Email;
		user.DisplayName = parameters.DisplayName;
		user.Role = parameters.Role;

		await dbContext.SaveChangesAsync();

		return user;
	}

	public async Task<List<Game>> GetCurrentUserGames(bool includeOver = false)
	{
		User currentUser = GetCurrentUser();
		// GameUsers is loaded with each game. Finished games are left out unless includeOver is
		// true.
		return await dbContext.Games.Include(o => o.GameUsers).Where(o => (includeOver || !o.Over) && o.GameUsers.Any(g => g.UserId == currentUser.Id)).ToListAsync();
	}
}
