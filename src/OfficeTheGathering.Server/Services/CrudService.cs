/*
 * Generic data access for soft-deletable entities: reads go through the overridable Query, writes
 * go through the DbSet, and each write saves at once.
 */
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Exceptions;

namespace OfficeTheGathering.Server.Services;

public class CrudService<T> where T : BaseEntity
{
	FullDbContext dbContext;

	protected DbSet<T> DbSet => dbContext.Set<T>();

	protected virtual IQueryable<T> Query => DbSet;

	public CrudService(FullDbContext _dbContext)
	{
		this.dbContext = _dbContext;
	}

	public async Task<List<T>> GetAllAsync()
	{
		return await Query.ToListAsync();
	}

	public async Task<T> GetByIdAsync(string id)
	{
		// A missing id throws EntityNotFoundException, which the server answers with 404.
		return await Query.FirstOrDefaultAsync(o => o.Id == id) ?? throw new EntityNotFoundException();
	}

	public async Task<T> CreateAsync(T item)
	{
		await DbSet.AddAsync(item);
		await dbContext.SaveChangesAsync();
		return item;
	}

	public async Task<T> UpdateAsync(T item)
	{
		DbSet.Update(item);
		await dbContext.SaveChangesAsync();
		return item;
	}

	/// <summary>
	/// Deletion is soft: the row stays with IsDeleted set, and because the lookup goes through
	/// GetByIdAsync an unknown id throws.
	/// </summary>
	public async Task DeleteAsync(string id)
	{
		T item = await GetByIdAsync(id);
		item.IsDeleted = true;
		await dbContext.SaveChangesAsync();
	}
}
