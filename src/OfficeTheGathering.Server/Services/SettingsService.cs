/*
 * Stores key-value settings through CrudService and hides rows marked deleted. The typed add and
 * update methods save at once. The typed read looks up the first matching key and converts its
 * stored value through Setting<T>.
 */
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Database.Entities;
using System.Linq;

namespace OfficeTheGathering.Server.Services;

public class SettingsService : CrudService<Setting>
{
	FullDbContext dbContext;

	public SettingsService(FullDbContext _dbContext) : base(_dbContext)
	{
		this.dbContext = _dbContext;
	}

	/// <summary>
	/// Overriding Query keeps soft-deleted settings out of every lookup built on it, including
	/// GetAsync below.
	/// </summary>
	protected override IQueryable<Setting> Query => DbSet.Where(o => !o.IsDeleted);

	public async Task AddAsync<T>(Setting<T> item)
	{
		await dbContext.Settings.AddAsync(item);
		// Each add and each update commits right away, along with any other pending changes on the
		// shared context.
		await dbContext.SaveChangesAsync();
	}

	public async Task UpdateAsync<T>(Setting<T> item)
	{
		dbContext.Settings.Update(item);
		await dbContext.SaveChangesAsync();
	}

	public async Task<Setting> GetAsync(string key)
	{ 
		return await Query.FirstOrDefaultAsync(o => o.Key == key);
	}

	/// <summary>
	/// Returns default(T) when the key is missing, for example 0 for int or null for a reference
	/// type.
	/// </summary>
	public async Task<T> GetAsync<T>(string key)
	{
		Setting setting = await GetAsync(key);
		if(setting is null)
		{
			return default;
		}
		// A fresh Setting<T> receives only the stored value, so that its Value property yields the
		// typed result.
		Setting<T> typedSetting = new Setting<T>()
		{
			StoredValue = setting.StoredValue
		};
		return typedSetting.Value;
	}
}
