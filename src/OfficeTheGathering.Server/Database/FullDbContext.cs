/*
 * EF Core context for the game server. It picks SQLite or SQL Server from the DataBase connection
 * string, stores enums as text, hides soft-deleted games, message types and perk types, and seeds
 * users, message types, perk types and one setting. SaveChanges and SaveChangesAsync first stamp
 * audit fields on tracked BaseEntity rows, using the identity service for who and one UTC instant
 * per save. No options are passed in, so the configuration given to the constructor must hold the
 * connection string before any query or save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using NanoidDotNet;
using OfficeTheGathering.Server.Database.Entities;
using OfficeTheGathering.Server.Services;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace OfficeTheGathering.Server.Database
{
    public class FullDbContext : DbContext
    {
        public DbSet<Setting> Settings { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<MessageType> MessageTypes { get; set; }
        public DbSet<PerkType> PerkTypes { get; set; }
        public DbSet<Game> Games { get; set; }
        public DbSet<GameUser> GameUsers { get; set; }
        public DbSet<GameUserMessage> GameUserMessages { get; set; }
        public DbSet<GameUserPerk> GameUserPerks { get; set; }

        /// <summary>
        /// Supplies CurrentIdentifier for the CreatedById and UpdatedById stamps; it is read only
        /// in UpdateAuditFields, so a context that never saves never touches it.
        /// </summary>
        readonly ProviderIdentityService _identityService;
        /// <summary>
        /// Read only in OnConfiguring, to fetch the DataBase connection string.
        /// </summary>
        readonly IConfiguration _configuration;

        /// <summary>
        /// Calls the parameterless base constructor, so no DbContextOptions arrive from outside and
        /// all provider setup happens in OnConfiguring.
        /// </summary>
        public FullDbContext(ProviderIdentityService identityService, IConfiguration configuration) : base()
        {
            _identityService = identityService;
            _configuration = configuration;
        }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // If no DataBase connection string is configured, cs is null and the StartsWith call
            // below throws a NullReferenceException on first use of the context.
            var cs = _configuration.GetConnectionString("DataBase")!;
            // A string starting with filename in any casing selects SQLite; anything else goes to
            // SQL Server unchanged. For example, the design-time factory's Filename=:memory: takes
            // this branch and, having no placeholder, reaches SQLite as is.
            if (cs.StartsWith("filename", StringComparison.InvariantCultureIgnoreCase))
            {
                // The otgdb folder under the machine-wide application data folder is created on
                // every configuration, even when the string has no placeholder; CreateDirectory
                // does nothing if it already exists.
                var dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "otgdb");
                Directory.CreateDirectory(dataPath);
                // Each {appDataPath} occurrence becomes the folder path, so
                // Filename={appDataPath}/x.db points at x.db inside that folder.
                optionsBuilder.UseSqlite(cs.Replace("{appDataPath}", dataPath));
            }
            else
            {
                optionsBuilder.UseSqlServer(cs);
            }
        }
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // Every enum-typed property is stored as its member name text rather than its number.
            // Reordering members therefore leaves stored values intact, but renaming a member
            // breaks reading rows that hold the old name.
            configurationBuilder.Properties<Enum>().HaveConversion<string>();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // These global filters drop rows with IsDeleted set from every query on the three
            // sets, including included navigations; reading deleted rows needs IgnoreQueryFilters.
            // Users, settings and the game-user tables get no such filter here.
            modelBuilder.Entity<Game>().HasQueryFilter(o => !o.IsDeleted);
            modelBuilder.Entity<MessageType>().HasQueryFilter(o => !o.IsDeleted);
            modelBuilder.Entity<PerkType>().HasQueryFilter(o => !o.IsDeleted);
            // Seed rows carry fixed Ids because the BaseEntity constructor would otherwise give
            // each model build fresh Nanoids, and every migration would see changed seed keys.
            // Migrations match seed rows by key, so editing an Id here deletes the old row and
            // inserts a new one. Seeded rows are written by migrations, not SaveChanges, so their
            // audit fields stay null. Bot rows have an empty Email and the Bot role; the first row
            // sets no Role and keeps the property default.
            modelBuilder.Entity<User>().HasData(
                new User { Id = "Ne38UXwHH9q2S7MYk2x-", DisplayName = "Marta", Email = "marta@mail.example", ProviderKey = "auth0|<user-id-1>" ,},
                new User { Id = "XyQyOz55FI7sBiOQr2fE", DisplayName = "Sergio", Email = "sergio@mail.example", ProviderKey = "auth0|<user-id-2>" , Role = UserRoles.Administrator},
                new User { Id = "XyQyOz55FI7sBiOQr2f1", DisplayName = "Bot 1", Email = "", ProviderKey = "bot|vSdJst2AbgR1", Role = UserRoles.Bot },
                new User { Id = "XyQyOz55FI7sBiOQr2f2", DisplayName = "Bot 2", Email = "", ProviderKey = "bot|vSdJst2AbgR2", Role = UserRoles.Bot },
                new User { Id = "XyQyOz55FI7sBiOQr2f3", DisplayName = "Bot 3", Email = "", ProviderKey = "bot|vSdJst2AbgR3", Role = UserRoles.Bot },
                new User { Id = "XyQyOz55FI7sBiOQr2f4", DisplayName = "Bot 4", Email = "", ProviderKey = "bot|vSdJst2AbgR4", Role = UserRoles.Bot }
            );
            modelBuilder.Entity<MessageType>().HasData(
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ01", DisplayName = "RONF", Aggravation = -10, Boredom = -5, SavingThrow = +09, Experience = 4, Stamina = 10, Quantity = 1 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ02", DisplayName = "ronf", Aggravation = -10, Boredom = -5, SavingThrow = +09, Experience = 4, Stamina = 5, Quantity = 2 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ03", DisplayName = "RoNf", Aggravation = -10, Boredom = -5, SavingThrow = +09, Experience = 4, Stamina = 5, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ04", DisplayName = "si può togliere la colonna", Aggravation = -05, Boredom = +05, SavingThrow = +09, Experience = 1, Stamina = -5, Quantity = 8 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ05", DisplayName = "ta tam!", Aggravation = -05, Boredom = +05, SavingThrow = +05, Experience = 1, Stamina = 0, Quantity = 10 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ06", DisplayName = "tu tu?", Aggravation = +00, Boredom = +05, SavingThrow = +07, Experience = 1, Stamina = 5, Quantity = 10 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ07", DisplayName = "ti do un altro elemento", Aggravation = +05, Boredom = +05, SavingThrow = +03, Experience = 1, Stamina = 0, Quantity = 10 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ08", DisplayName = "finire bene la settimana", Aggravation = +10, Boredom = +00, SavingThrow = +03, Experience = 1, Stamina = -5, Quantity = 7 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ09", DisplayName = "prender mano al nuovo sistema", Aggravation = +05, Boredom = +10, SavingThrow = +03, Experience = 1, Stamina = 0, Quantity = 9 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ10", DisplayName = "io la butto là", Aggravation = +10, Boredom = +05, SavingThrow = +02, Experience = 1, Stamina = -10, Quantity = 7 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ11", DisplayName = "facciamo anche il rovescio della medaglia", Aggravation = +05, Boredom = +10, SavingThrow = +02, Experience = 1, Stamina = -10, Quantity = 9 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ12", DisplayName = "te che ne sai rold prima dove lavorava", Aggravation = +05, Boredom = +10, SavingThrow = +05, Experience = 1, Stamina = +5, Quantity = 9 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ13", DisplayName = "so' ala citroen", Aggravation = +05, Boredom = +10, SavingThrow = +05, Experience = 1, Stamina = +5, Quantity = 7 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ14", DisplayName = "meas culpas", Aggravation = +05, Boredom = +05, SavingThrow = +06, Experience = 2, Stamina = +0, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ15", DisplayName = "non facciamoci prendere dall'entusiasmo", Aggravation = +05, Boredom = +05, SavingThrow = +06, Experience = 2, Stamina = +0, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ16", DisplayName = "crepi l'avaria!", Aggravation = +00, Boredom = +10, SavingThrow = +06, Experience = 2, Stamina = +0, Quantity = 6 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ17", DisplayName = "purparlé", Aggravation = +00, Boredom = +10, SavingThrow = +04, Experience = 2, Stamina = -5, Quantity = 6 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ18", DisplayName = "io l'ho buttata là, decidete voi", Aggravation = +10, Boredom = +10, SavingThrow = +04, Experience = 2, Stamina = +5, Quantity = 6 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ19", DisplayName = "con adeguata tempistica", Aggravation = +05, Boredom = +10, SavingThrow = +04, Experience = 2, Stamina = +0, Quantity = 7 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ20", DisplayName = "ma attenzione eh!", Aggravation = +05, Boredom = +15, SavingThrow = +03, Experience = 2, Stamina = +0, Quantity = 6 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ21", DisplayName = "te ne dico un'altra", Aggravation = +05, Boredom = +15, SavingThrow = +03, Experience = 2, Stamina = +0, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ22", DisplayName = "tanto per dirgli qualcosa", Aggravation = +10, Boredom = +00, SavingThrow = +03, Experience = 2, Stamina = -10, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ23", DisplayName = "il cliente è risentito", Aggravation = +05, Boredom = +10, SavingThrow = +03, Experience = 2, Stamina = -5, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ24", DisplayName = "magari dico una cazzata", Aggravation = +05, Boredom = +20, SavingThrow = +03, Experience = 2, Stamina = +0, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ25", DisplayName = "altrimenti non posso aiutarvi", Aggravation = +05, Boredom = +00, SavingThrow = +03, Experience = 2, Stamina = -20, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ26", DisplayName = "ti sei accorto che ti ho chiamato", Aggravation = +25, Boredom = +00, SavingThrow = +03, Experience = 2, Stamina = +0, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ27", DisplayName = "mentre aprivo al postino", Aggravation = +00, Boredom = +25, SavingThrow = +03, Experience = 2, Stamina = +0, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ28", DisplayName = "per trancuillizare il cliente", Aggravation = +10, Boredom = +00, SavingThrow = +04, Experience = 2, Stamina = -10, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ29", DisplayName = "ma, io ullo so!", Aggravation = +10, Boredom = +10, SavingThrow = +04, Experience = 2, Stamina = +0, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ30", DisplayName = "anch'io vorrei fare il presidente degli USA", Aggravation = +15, Boredom = +05, SavingThrow = +04, Experience = 2, Stamina = +0, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ31", DisplayName = "eh ma stanotte n'è venuta tanta", Aggravation = +15, Boredom = +05, SavingThrow = +04, Experience = 2, Stamina = +0, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ32", DisplayName = "ho lanciato una provocazione", Aggravation = +05, Boredom = +20, SavingThrow = +03, Experience = 2, Stamina = -5, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ33", DisplayName = "il cliente ullo capisce", Aggravation = +20, Boredom = +00, SavingThrow = +04, Experience = 2, Stamina = -5, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ34", DisplayName = "mille motivi", Aggravation = +05, Boredom = +05, SavingThrow = +04, Experience = 2, Stamina = -15, Quantity = 3 },
                new MessageType() { Id = "NxIw6q8fMSOC684EET35", DisplayName = "ma ti pare che io gli do una password?!", Aggravation = +10, Boredom = +05, SavingThrow = +04, Experience = 2, Stamina = -10, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ36", DisplayName = "una bomba d'acqua", Aggravation = +20, Boredom = +05, SavingThrow = +04, Experience = 2, Stamina = +0, Quantity = 5 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ37", DisplayName = "Non\u00A0nel mio stile fare puntiglioso", Aggravation = +15, Boredom = +00, SavingThrow = +04, Experience = 2, Stamina = -10, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ38", DisplayName = "a maiale", Aggravation = +10, Boredom = +00, SavingThrow = +05, Experience = 2, Stamina = -10, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ39", DisplayName = "finisce quando io ho deciso che è finito", Aggravation = +20, Boredom = +00, SavingThrow = +04, Experience = 3, Stamina = -10, Quantity = 2 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ40", DisplayName = "il cliente lo percepisce come un errore", Aggravation = +25, Boredom = +05, SavingThrow = +03, Experience = 3, Stamina = -10, Quantity = 4 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ41", DisplayName = "ho alzato l'asticella", Aggravation = +15, Boredom = +00, SavingThrow = +04, Experience = 3, Stamina = -25, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ42", DisplayName = "notevole nocumento", Aggravation = +20, Boredom = +00, SavingThrow = +04, Experience = 3, Stamina = -20, Quantity = 3 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ43", DisplayName = "è bono?!", Aggravation = +0, Boredom = +05, SavingThrow = +02, Experience = 1, Stamina = +0, Quantity = 12 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ44", DisplayName = "l'ho dovuti infervorire", Aggravation = +10, Boredom = +00, SavingThrow = +06, Experience = 4, Stamina = -25, Quantity = 1 },
                new MessageType() { Id = "NxRb2b6fGRVZ142LKJ45", DisplayName = "ma… non c'è internet?", Aggravation = +05, Boredom = +05, SavingThrow = +09, Experience = 1, Stamina = +10, Quantity = 2 }
                );
            // ActionOnQueue is saved as its member name through the enum convention above. Several
            // DisplayNames end in a space or a non-breaking space, and these are stored verbatim,
            // so exact-match lookups must include them. EffectsMultiplier is a double ranging from
            // 0.0 to 2.0 in these rows, and Cost from 5 to 15.
            modelBuilder.Entity<PerkType>().HasData(
                new PerkType
                {
                    Id = "CDpDu02PYo09rdiYhY01",
                    DisplayName = "Gira la piota",
                    Cost = 5,
                    Quantity = 5,
                    ActionOnQueue = ActionsOnQueue.ForwardToRandom,
                    DelayOnQueue = 0,
                    EffectsMultiplier = 1.0,
                    Description = "Fai forward delle mail"
                },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY02",
                  DisplayName = "Lingua degli Dei ",
                  Cost = 10,
                  Quantity = 2,
                  ActionOnQueue = ActionsOnQueue.None,
                  DelayOnQueue = 2,
                  EffectsMultiplier = 1.0,
                  Description = "Produci una serie di comunicazioni incomprensibili ributtando la palla dall'altra parte"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY03",
                  DisplayName = "Programmazione speranzosa ",
                  Cost = 10,
                  Quantity = 2,
                  ActionOnQueue = ActionsOnQueue.None,
                  DelayOnQueue = 3,
                  EffectsMultiplier = 2.0,
                  Description = "Produci un'implementazione del cazzo e la consegni, almeno puoi rifiatare"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY04",
                  DisplayName = "Banshee",
                  Cost = 5,
                  Quantity = 6,
                  ActionOnQueue = ActionsOnQueue.CopyToAll,
                  DelayOnQueue = 0,
                  EffectsMultiplier = 1.0,
                  Description = "Ti lamenti tantissimo e condividi il tuo dolore"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY05",
                  DisplayName = "Dammi uno spunto ",
                  Cost = 10,
                  Quantity = 1,
                  ActionOnQueue = ActionsOnQueue.CopyToRandom,
                  DelayOnQueue = 0,
                  EffectsMultiplier = 1.0,
                  Description = "Fai una domanda a un collega a caso e il tuo problema diventa anche suo"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY06",
                  DisplayName = "Metto una riunione ",
                  Cost = 15,
                  Quantity = 7,
                  ActionOnQueue = ActionsOnQueue.CopyToAll,
                  DelayOnQueue = 2,
                  EffectsMultiplier = 1.0,
                  Description = "Simile a _Banshee_ ma senza lamentarsi"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY07",
                  DisplayName = "Powernap",
                  Cost = 10,
                  Quantity = 1,
                  ActionOnQueue = ActionsOnQueue.None,
                  DelayOnQueue = 0,
                  EffectsMultiplier = 0.0,
                  Description = "Sonnellino ristoratore"
              },
              new PerkType
              {
                  Id = "CDpDu02PYo09rdiYhY08",
                  DisplayName = "Priorità totale\u00A0",
                  Cost = 10,
                  Quantity = 1,
                  ActionOnQueue = ActionsOnQueue.CopyToAll,
                  DelayOnQueue = 2,
                  EffectsMultiplier = 1.0,
                  Description = "Se è un mio problema è un problema di tutti"
              }
              );
            // One setting row keyed by EmailSenderService.NoEmailSettingKey with the text value
            // true; its Id is fixed for the same migration reason as the other seeds.
            modelBuilder.Entity<Setting>().HasData(
                new Setting { Id = "jkn0GichnATKI8nbiCCY", Key = EmailSenderService.NoEmailSettingKey, StoredValue = "true" }
                );
        }

        /// <summary>
        /// Stamping runs before delegating so the audit values go out in the same database write;
        /// calling base first would save rows without them.
        /// </summary>
        public override int SaveChanges()
        {
            UpdateAuditFields();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            // The async path does the same synchronous stamping and passes the token through, so
            // cancellation can only take effect inside the base save, after stamping.
            UpdateAuditFields();
            return base.SaveChangesAsync(cancellationToken);
        }
        private void UpdateAuditFields()
        {
            // Entries runs change detection by default, so edits made on tracked objects appear as
            // Modified here. Unchanged and Deleted entries are skipped. A soft delete that sets
            // IsDeleted is a Modified entry and gets the update stamp.
            var entries = ChangeTracker.Entries<BaseEntity>();
            // One instant per save, so all rows written together share identical timestamps;
            // DateTime.UtcNow converts implicitly to a DateTimeOffset with a zero offset.
            var now = DateTime.UtcNow;

            foreach (var entry in entries)
            {
                if (entry.State == EntityState.Added)
                {
                    // New rows get creation and update stamps from the same instant and identity,
                    // so a fresh row has CreatedAt equal to UpdatedAt. Any values the caller set
                    // on these four fields are overwritten.
                    entry.Entity.CreatedAt = now;
                    entry.Entity.UpdatedAt = now;
                    entry.Entity.UpdatedById = _identityService.CurrentIdentifier;
                    entry.Entity.CreatedById = _identityService.CurrentIdentifier;
                }
                else if (entry.State == EntityState.Modified)
                {
                    // Flags CreatedAt as unmodified so the UPDATE never writes it; an entity
                    // attached with a null or altered CreatedAt keeps the stored database value.
                    entry.Property(x => x.CreatedAt).IsModified = false;
                    entry.Entity.UpdatedAt = now;
                    // Overwritten on every modification with whatever the identity service reports
                    // at save time.
                    entry.Entity.UpdatedById = _identityService.CurrentIdentifier;
                }
            }
        }
    }
}
