using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;

namespace OfficeTheGathering.Server.Database
{
    public class ContextFactory : IDesignTimeDbContextFactory<FullDbContext>
    {
        // Used by EF Core CLI commands (dotnet ef migrations add, dotnet ef database update)
        public FullDbContext CreateDbContext(string[] args)
        {
            var builder = new ConfigurationBuilder();

            builder.AddInMemoryCollection(new Dictionary<string, string>()
            {
                { "ConnectionStrings:DataBase", "Filename=:memory:" }
            });
            // The "Filename=" string makes OnConfiguring pick SQLite, so the EF tools need no real
            // database. The identity service is null, so nothing may be saved through this
            // context.
            return new FullDbContext(null!, builder.Build());
        }
    }
}
