/*
 * Carries the fields that are written onto a user record: the id of an existing user (left empty
 * to create one), display name, email, role and provider key.
 */
using OfficeTheGathering.Server.Database.Entities;
using System.ComponentModel;

namespace OfficeTheGathering.Server.Models;

public class EnsureUserParameters
{
	public string Id { get; set; }
	public string DisplayName { get; set; }
	public string Email { get; set; }
	public UserRoles Role { get; set; }
	public string ProviderKey { get; set; }
}
