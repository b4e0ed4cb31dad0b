/*
 * Exposes the inherited CrudService operations for PerkType entities over the shared database
 * context.
 */
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;

namespace OfficeTheGathering.Server.Services;

public class PerkTypesService : CrudService<PerkType>
{
	public PerkTypesService(FullDbContext _dbContext) : base(_dbContext) { }
}
