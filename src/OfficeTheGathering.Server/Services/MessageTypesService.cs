/*
 * Exposes the inherited CrudService operations for MessageType entities over the shared database
 * context.
 */
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;

namespace OfficeTheGathering.Server.Services;

public class MessageTypesService : CrudService<MessageType>
{
	public MessageTypesService(FullDbContext _dbContext) : base(_dbContext) { }
}
