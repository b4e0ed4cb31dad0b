/*
 * Builds the game server's first database schema through EF Core, using the SQLite storage classes
 * TEXT, INTEGER and REAL as column types. Up creates eight tables, links them with cascading
 * foreign keys, inserts fixed catalogue, settings and account rows, and then adds indexes. Down
 * removes the tables again. Games and Users are joined through GameUsers, and each GameUsers row
 * owns GameUserMessages and GameUserPerks rows, which also point at the MessageTypes and PerkTypes
 * catalogues. Every table has the same text Id key of up to 20 characters, the same audit and
 * soft-delete columns, and single-column indexes on those columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace OfficeTheGathering.Server.Migrations
{
    /// <inheritdoc />
    public partial class V0 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Games holds one row per game with a turn counter, Ready and Over flags and a
            // Difficulty number. Bool columns are declared INTEGER, so they hold 0 or 1, and
            // DateTimeOffset audit times are stored as TEXT. The audit columns CreatedById,
            // CreatedAt, UpdatedById and UpdatedAt are nullable here and in every other table.
            // CreatedById and UpdatedById allow 100 characters and have no foreign key, so nothing
            // checks them against Users.
            migrationBuilder.CreateTable(
                name: "Games",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    CurrentTurn = table.Column<int>(type: "INTEGER", nullable: false),
                    Ready = table.Column<bool>(type: "INTEGER", nullable: false),
                    Over = table.Column<bool>(type: "INTEGER", nullable: false),
                    Difficulty = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only key. Its column type is plain TEXT with no length, so the
                    // 20-character maxLength is carried by the EF model rather than by the column
                    // definition. Each Id inserted further down is exactly 20 characters long.
                    table.PrimaryKey("PK_Games", x => x.Id);
                });

            // MessageTypes is a catalogue of message kinds. Each row has signed integer amounts
            // named Experience, Boredom, Aggravation, SavingThrow and Stamina, plus a Quantity.
            // Several inserted rows use negative values, for example Stamina -20 or Aggravation
            // -10, so code reading these columns cannot assume they are zero or positive.
            migrationBuilder.CreateTable(
                name: "MessageTypes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Experience = table.Column<int>(type: "INTEGER", nullable: false),
                    Boredom = table.Column<int>(type: "INTEGER", nullable: false),
                    Aggravation = table.Column<int>(type: "INTEGER", nullable: false),
                    SavingThrow = table.Column<int>(type: "INTEGER", nullable: false),
                    Stamina = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Only Id is constrained. DisplayName gets no unique index, so two message
                    // types may share a display name.
                    table.PrimaryKey("PK_MessageTypes", x => x.Id);
                });

            // PerkTypes is the perk catalogue. ActionOnQueue is unbounded TEXT that holds a name
            // rather than a number: the inserted rows use 'None', 'CopyToAll', 'CopyToRandom' and
            // 'ForwardToRandom'. EffectsMultiplier is the only REAL column in the whole schema, so
            // it accepts fractional values. Description allows up to 1000 characters.
            migrationBuilder.CreateTable(
                name: "PerkTypes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    Cost = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                    ActionOnQueue = table.Column<string>(type: "TEXT", nullable: false),
                    DelayOnQueue = table.Column<int>(type: "INTEGER", nullable: false),
                    EffectsMultiplier = table.Column<double>(type: "REAL", nullable: false),
                    SuccessChance = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // As with MessageTypes, only the Id key is declared. GameUserPerks rows refer
                    // back to it through a cascading foreign key.
                    table.PrimaryKey("PK_PerkTypes", x => x.Id);
                });

            // Settings is a key–value table. Key allows up to 200 characters, StoredValue is
            // nullable unbounded text, and Expiration is an optional time stored as TEXT. No
            // unique index is placed on Key, so the schema itself allows more than one row with
            // the same key, and only Id is unique.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Key = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    StoredValue = table.Column<string>(type: "TEXT", nullable: true),
                    Expiration = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Settings takes part in no foreign key in either direction, so it can be
                    // created, filled or dropped independently of the other tables.
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // Users stores accounts. ProviderKey, DisplayName, Email and Role are all required, so
            // an account with no address must store an empty string, as the Bot rows inserted
            // below do. Role is unbounded text holding a name; the inserted rows use 'Member',
            // 'Administrator' and 'Bot'.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    ProviderKey = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Email = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: false),
                    Role = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Users is a principal table for GameUsers, which is created next. A physical
                    // delete of a Users row removes that user's GameUsers rows and, through them,
                    // their messages and perks.
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // GameUsers joins one user to one game and stores that player's per-game state:
            // Experience, Boredom, Aggravation and Stamina counters, a text Level and Role, an
            // Order integer, a per-player CurrentTurn and a Winner flag. It is created only after
            // Games and Users, the two tables its foreign keys name.
            migrationBuilder.CreateTable(
                name: "GameUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    GameId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    UserId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Experience = table.Column<int>(type: "INTEGER", nullable: false),
                    Level = table.Column<string>(type: "TEXT", nullable: false),
                    Boredom = table.Column<int>(type: "INTEGER", nullable: false),
                    Aggravation = table.Column<int>(type: "INTEGER", nullable: false),
                    Stamina = table.Column<int>(type: "INTEGER", nullable: false),
                    Role = table.Column<string>(type: "TEXT", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrentTurn = table.Column<int>(type: "INTEGER", nullable: false),
                    Winner = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is a standalone Id rather than the (GameId, UserId) pair. The pair
                    // is made unique by a separate index created further down.
                    table.PrimaryKey("PK_GameUsers", x => x.Id);
                    // A physical delete of a game removes its GameUsers rows, and that delete
                    // cascades on to GameUserMessages and GameUserPerks. Setting IsDeleted is only
                    // an update, so a soft-deleted game keeps all of its dependent rows.
                    table.ForeignKey(
                        name: "FK_GameUsers_Games_GameId",
                        column: x => x.GameId,
                        principalTable: "Games",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The same cascade runs from Users: one physical user delete removes that
                    // user's membership in every game, along with the messages and perks under
                    // those memberships.
                    table.ForeignKey(
                        name: "FK_GameUsers_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // GameUserMessages links one MessageTypes entry to one GameUsers row. It records the
            // turn in AtTurn, a Consumed flag, a SavingThrowFailed flag and an EffectsMultiplier.
            // Here EffectsMultiplier is an INTEGER column, so it holds whole numbers only.
            migrationBuilder.CreateTable(
                name: "GameUserMessages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    MessageTypeId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    GameUserId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    AtTurn = table.Column<int>(type: "INTEGER", nullable: false),
                    Consumed = table.Column<bool>(type: "INTEGER", nullable: false),
                    EffectsMultiplier = table.Column<int>(type: "INTEGER", nullable: false),
                    SavingThrowFailed = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The table is created after both GameUsers and MessageTypes, the two tables
                    // the foreign keys below refer to.
                    table.PrimaryKey("PK_GameUserMessages", x => x.Id);
                    // A delete of a GameUsers row, whether direct or cascaded from a game or user
                    // delete, also removes that player's message rows.
                    table.ForeignKey(
                        name: "FK_GameUserMessages_GameUsers_GameUserId",
                        column: x => x.GameUserId,
                        principalTable: "GameUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A delete of a MessageTypes row removes every GameUserMessages row of that
                    // type in every game. A later migration that deletes one of the fixed
                    // catalogue rows inserted below therefore also deletes all messages that use
                    // it.
                    table.ForeignKey(
                        name: "FK_GameUserMessages_MessageTypes_MessageTypeId",
                        column: x => x.MessageTypeId,
                        principalTable: "MessageTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // GameUserPerks holds the perks attached to one player. Spent is required, while
            // AtTurn, Success, GrantedAtTurn and GrantedForLevel accept null, so code reading them
            // must handle null. GrantedForLevel is unbounded text, like GameUsers.Level.
            migrationBuilder.CreateTable(
                name: "GameUserPerks",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    PerkTypeId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    GameUserId = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    AtTurn = table.Column<int>(type: "INTEGER", nullable: true),
                    Spent = table.Column<bool>(type: "INTEGER", nullable: false),
                    Success = table.Column<bool>(type: "INTEGER", nullable: true),
                    GrantedAtTurn = table.Column<int>(type: "INTEGER", nullable: true),
                    GrantedForLevel = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    UpdatedById = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is a standalone Id. The (PerkTypeId, GameUserId) index created later
                    // is not unique, so one player may hold several rows of the same perk type.
                    table.PrimaryKey("PK_GameUserPerks", x => x.Id);
                    // A delete of the owning GameUsers row, including one cascaded from Games or
                    // Users, removes that player's perks.
                    table.ForeignKey(
                        name: "FK_GameUserPerks_GameUsers_GameUserId",
                        column: x => x.GameUserId,
                        principalTable: "GameUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A delete of a PerkTypes row removes every GameUserPerks row of that type
                    // across all games.
                    table.ForeignKey(
                        name: "FK_GameUserPerks_PerkTypes_PerkTypeId",
                        column: x => x.PerkTypeId,
                        principalTable: "PerkTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Inserts the message catalogue. The columns list gives Id first and then the other
            // columns in alphabetical order, not table order, and each row's values follow that
            // list by position. For example, the row ending in LKJ05 reads Aggravation -5, Boredom
            // 5, CreatedAt null, CreatedById null, DisplayName, Experience 1, IsDeleted false,
            // Quantity 10, SavingThrow 5, Stamina 0, and then two nulls. Editing a row means
            // counting positions against this list.
            migrationBuilder.InsertData(
                table: "MessageTypes",
                columns: new[] { "Id", "Aggravation", "Boredom", "CreatedAt", "CreatedById", "DisplayName", "Experience", "IsDeleted", "Quantity", "SavingThrow", "Stamina", "UpdatedAt", "UpdatedById" },
                columnTypes: new[] { "TEXT", "INTEGER", "INTEGER", "TEXT", "TEXT", "TEXT", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "TEXT", "TEXT" },
                values: new object[,]
                {
                    { "NxIw6q8fMSOC684EET35", 10, 5, null, null, "ma ti pare che io gli do una password?!", 2, false, 3, 4, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ01", -10, -5, null, null, "RONF", 4, false, 1, 9, 10, null, null },
                    { "NxRb2b6fGRVZ142LKJ02", -10, -5, null, null, "ronf", 4, false, 2, 9, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ03", -10, -5, null, null, "RoNf", 4, false, 3, 9, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ04", -5, 5, null, null, "si può togliere la colonna", 1, false, 8, 9, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ05", -5, 5, null, null, "ta tam!", 1, false, 10, 5, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ06", 0, 5, null, null, "tu tu?", 1, false, 10, 7, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ07", 5, 5, null, null, "ti do un altro elemento", 1, false, 10, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ08", 10, 0, null, null, "finire bene la settimana", 1, false, 7, 3, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ09", 5, 10, null, null, "prender mano al nuovo sistema", 1, false, 9, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ10", 10, 5, null, null, "io la butto là", 1, false, 7, 2, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ11", 5, 10, null, null, "facciamo anche il rovescio della medaglia", 1, false, 9, 2, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ12", 5, 10, null, null, "te che ne sai rold prima dove lavorava", 1, false, 9, 5, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ13", 5, 10, null, null, "so' ala citroen", 1, false, 7, 5, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ14", 5, 5, null, null, "meas culpas", 2, false, 5, 6, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ15", 5, 5, null, null, "non facciamoci prendere dall'entusiasmo", 2, false, 5, 6, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ16", 0, 10, null, null, "crepi l'avaria!", 2, false, 6, 6, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ17", 0, 10, null, null, "purparlé", 2, false, 6, 4, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ18", 10, 10, null, null, "io l'ho buttata là, decidete voi", 2, false, 6, 4, 5, null, null },
                    { "NxRb2b6fGRVZ142LKJ19", 5, 10, null, null, "con adeguata tempistica", 2, false, 7, 4, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ20", 5, 15, null, null, "ma attenzione eh!", 2, false, 6, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ21", 5, 15, null, null, "te ne dico un'altra", 2, false, 5, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ22", 10, 0, null, null, "tanto per dirgli qualcosa", 2, false, 5, 3, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ23", 5, 10, null, null, "il cliente è risentito", 2, false, 5, 3, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ24", 5, 20, null, null, "magari dico una cazzata", 2, false, 5, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ25", 5, 0, null, null, "altrimenti non posso aiutarvi", 2, false, 5, 3, -20, null, null },
                    { "NxRb2b6fGRVZ142LKJ26", 25, 0, null, null, "ti sei accorto che ti ho chiamato", 2, false, 4, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ27", 0, 25, null, null, "mentre aprivo al postino", 2, false, 4, 3, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ28", 10, 0, null, null, "per trancuillizare il cliente", 2, false, 4, 4, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ29", 10, 10, null, null, "ma, io ullo so!", 2, false, 4, 4, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ30", 15, 5, null, null, "anch'io vorrei fare il presidente degli USA", 2, false, 4, 4, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ31", 15, 5, null, null, "eh ma stanotte n'è venuta tanta", 2, false, 4, 4, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ32", 5, 20, null, null, "ho lanciato una provocazione", 2, false, 3, 3, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ33", 20, 0, null, null, "il cliente ullo capisce", 2, false, 5, 4, -5, null, null },
                    { "NxRb2b6fGRVZ142LKJ34", 5, 5, null, null, "mille motivi", 2, false, 3, 4, -15, null, null },
                    { "NxRb2b6fGRVZ142LKJ36", 20, 5, null, null, "una bomba d'acqua", 2, false, 5, 4, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ37", 15, 0, null, null, "Non nel mio stile fare puntiglioso", 2, false, 4, 4, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ38", 10, 0, null, null, "a maiale", 2, false, 3, 5, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ39", 20, 0, null, null, "finisce quando io ho deciso che è finito", 3, false, 2, 4, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ40", 25, 5, null, null, "il cliente lo percepisce come un errore", 3, false, 4, 3, -10, null, null },
                    { "NxRb2b6fGRVZ142LKJ41", 15, 0, null, null, "ho alzato l'asticella", 3, false, 3, 4, -25, null, null },
                    { "NxRb2b6fGRVZ142LKJ42", 20, 0, null, null, "notevole nocumento", 3, false, 3, 4, -20, null, null },
                    { "NxRb2b6fGRVZ142LKJ43", 0, 5, null, null, "è bono?!", 1, false, 12, 2, 0, null, null },
                    { "NxRb2b6fGRVZ142LKJ44", 10, 0, null, null, "l'ho dovuti infervorire", 4, false, 1, 6, -25, null, null },
                    { "NxRb2b6fGRVZ142LKJ45", 5, 5, null, null, "ma… non c'è internet?", 1, false, 2, 9, 10, null, null }
                });

            // Inserts eight perk types using the same order of Id followed by alphabetical
            // columns. Traced through the first row, this gives ActionOnQueue 'ForwardToRandom',
            // Cost 5, DelayOnQueue 0, EffectsMultiplier 1.0, IsDeleted false, Quantity 5 and
            // SuccessChance 100. Every row sets SuccessChance to 100, and EffectsMultiplier ranges
            // from 0.0 to 2.0, written as doubles to match the REAL column.
            migrationBuilder.InsertData(
                table: "PerkTypes",
                columns: new[] { "Id", "ActionOnQueue", "Cost", "CreatedAt", "CreatedById", "DelayOnQueue", "Description", "DisplayName", "EffectsMultiplier", "IsDeleted", "Quantity", "SuccessChance", "UpdatedAt", "UpdatedById" },
                columnTypes: new[] { "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "REAL", "INTEGER", "INTEGER", "INTEGER", "TEXT", "TEXT" },
                values: new object[,]
                {
                    { "CDpDu02PYo09rdiYhY01", "ForwardToRandom", 5, null, null, 0, "Fai forward delle mail", "Gira la piota", 1.0, false, 5, 100, null, null },
                    { "CDpDu02PYo09rdiYhY02", "None", 10, null, null, 2, "Produci una serie di comunicazioni incomprensibili ributtando la palla dall'altra parte", "Lingua degli Dei ", 1.0, false, 2, 100, null, null },
                    { "CDpDu02PYo09rdiYhY03", "None", 10, null, null, 3, "Produci un'implementazione del cazzo e la consegni, almeno puoi rifiatare", "Programmazione speranzosa ", 2.0, false, 2, 100, null, null },
                    { "CDpDu02PYo09rdiYhY04", "CopyToAll", 5, null, null, 0, "Ti lamenti tantissimo e condividi il tuo dolore", "Banshee", 1.0, false, 6, 100, null, null },
                    { "CDpDu02PYo09rdiYhY05", "CopyToRandom", 10, null, null, 0, "Fai una domanda a un collega a caso e il tuo problema diventa anche suo", "Dammi uno spunto ", 1.0, false, 1, 100, null, null },
                    { "CDpDu02PYo09rdiYhY06", "CopyToAll", 15, null, null, 2, "Simile a _Banshee_ ma senza lamentarsi", "Metto una riunione ", 1.0, false, 7, 100, null, null },
                    { "CDpDu02PYo09rdiYhY07", "None", 10, null, null, 0, "Sonnellino ristoratore", "Powernap", 0.0, false, 1, 100, null, null },
                    { "CDpDu02PYo09rdiYhY08", "CopyToAll", 10, null, null, 2, "Se è un mio problema è un problema di tutti", "Priorità totale ", 1.0, false, 1, 100, null, null }
                });

            // Inserts one setting. It uses a one-dimensional values array, which InsertData takes
            // as a single row. The stored value is the text "true", not a boolean, because
            // StoredValue is a TEXT column, so code reading it has to parse the string. Expiration
            // is left null.
            migrationBuilder.InsertData(
                table: "Settings",
                columns: new[] { "Id", "CreatedAt", "CreatedById", "Expiration", "IsDeleted", "Key", "StoredValue", "UpdatedAt", "UpdatedById" },
                columnTypes: new[] { "TEXT", "TEXT", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT" },
                values: new object[] { "jkn0GichnATKI8nbiCCY", null, null, null, false, "NoEmail", "true", null, null });

            // Inserts six accounts. Two have ProviderKey values in prefix|id form, with roles
            // Member and Administrator. Four have role Bot, an empty Email and a ProviderKey
            // beginning with 'bot|'. EF Core tracks inserted model rows by key, so a later change
            // to one of these rows appears in a new migration as an update. A changed Id appears
            // as a delete plus an insert, and that delete cascades to the user's GameUsers rows.
            migrationBuilder.InsertData(
                table: "Users",
                columns: new[] { "Id", "CreatedAt", "CreatedById", "DisplayName", "Email", "IsDeleted", "ProviderKey", "Role", "UpdatedAt", "UpdatedById" },
                columnTypes: new[] { "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT" },
                values: new object[,]
                {
                    { "Ne38UXwHH9q2S7MYk2x-", null, null, "Marta", "marta@mail.example", false, "auth0|<user-id-1>", "Member", null, null },
                    { "XyQyOz55FI7sBiOQr2f1", null, null, "Bot 1", "", false, "bot|vSdJst2AbgR1", "Bot", null, null },
                    { "XyQyOz55FI7sBiOQr2f2", null, null, "Bot 2", "", false, "bot|vSdJst2AbgR2", "Bot", null, null },
                    { "XyQyOz55FI7sBiOQr2f3", null, null, "Bot 3", "", false, "bot|vSdJst2AbgR3", "Bot", null, null },
                    { "XyQyOz55FI7sBiOQr2f4", null, null, "Bot 4", "", false, "bot|vSdJst2AbgR4", "Bot", null, null },
                    { "XyQyOz55FI7sBiOQr2fE", null, null, "Sergio", "sergio@mail.example", false, "auth0|<user-id-2>", "Administrator", null, null }
                });

            // Indexes are built only after all tables exist and the fixed rows are in place. Games
            // gets the five audit indexes that every table receives: CreatedAt, CreatedById,
            // IsDeleted, UpdatedAt and UpdatedById.
            migrationBuilder.CreateIndex(
                name: "IX_Games_CreatedAt",
                table: "Games",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Games_CreatedById",
                table: "Games",
                column: "CreatedById");

            // IsDeleted is the soft-delete flag shared by all eight tables. A row with it set
            // stays in its table and keeps its foreign-key children, because no cascade fires on
            // an update.
            migrationBuilder.CreateIndex(
                name: "IX_Games_IsDeleted",
                table: "Games",
                column: "IsDeleted");

            // CreatedAt and UpdatedAt are TEXT columns, so these indexes order the stored strings,
            // not time values.
            migrationBuilder.CreateIndex(
                name: "IX_Games_UpdatedAt",
                table: "Games",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Games_UpdatedById",
                table: "Games",
                column: "UpdatedById");

            // GameUserMessages gets the same five audit indexes, plus one index for each of its
            // two foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_CreatedAt",
                table: "GameUserMessages",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_CreatedById",
                table: "GameUserMessages",
                column: "CreatedById");

            // The GameUserId index serves fetching one player's messages and finding child rows
            // when a GameUsers row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_GameUserId",
                table: "GameUserMessages",
                column: "GameUserId");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_IsDeleted",
                table: "GameUserMessages",
                column: "IsDeleted");

            // The MessageTypeId index likewise serves finding the child rows removed by a
            // MessageTypes delete.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_MessageTypeId",
                table: "GameUserMessages",
                column: "MessageTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_UpdatedAt",
                table: "GameUserMessages",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserMessages_UpdatedById",
                table: "GameUserMessages",
                column: "UpdatedById");

            // GameUserPerks gets the same audit indexes.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_CreatedAt",
                table: "GameUserPerks",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_CreatedById",
                table: "GameUserPerks",
                column: "CreatedById");

            // GameUserId gets its own index because it is the second column of the composite index
            // below and cannot use that index alone.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_GameUserId",
                table: "GameUserPerks",
                column: "GameUserId");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_IsDeleted",
                table: "GameUserPerks",
                column: "IsDeleted");

            // The composite index is not unique and leads with PerkTypeId, so it also serves
            // lookups and cascades on PerkTypeId alone. There is no separate single-column
            // PerkTypeId index.
            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_PerkTypeId_GameUserId",
                table: "GameUserPerks",
                columns: new[] { "PerkTypeId", "GameUserId" });

            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_UpdatedAt",
                table: "GameUserPerks",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUserPerks_UpdatedById",
                table: "GameUserPerks",
                column: "UpdatedById");

            // GameUsers gets the five audit indexes plus two on its foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_CreatedAt",
                table: "GameUsers",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_CreatedById",
                table: "GameUsers",
                column: "CreatedById");

            // Makes each (GameId, UserId) pair unique, so a user can appear at most once per game.
            // IsDeleted is not part of the index, so a soft-deleted membership still blocks adding
            // the same user to the same game again, and that insert fails with a constraint error.
            // Because GameId leads, this index also serves lookups by GameId alone.
            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_GameId_UserId",
                table: "GameUsers",
                columns: new[] { "GameId", "UserId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_IsDeleted",
                table: "GameUsers",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_UpdatedAt",
                table: "GameUsers",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_UpdatedById",
                table: "GameUsers",
                column: "UpdatedById");

            // UserId gets a separate index because it is the second column of the unique pair. It
            // serves listing a user's games and the cascade from Users.
            migrationBuilder.CreateIndex(
                name: "IX_GameUsers_UserId",
                table: "GameUsers",
                column: "UserId");

            // The MessageTypes catalogue gets only the audit indexes, and DisplayName is not
            // indexed.
            migrationBuilder.CreateIndex(
                name: "IX_MessageTypes_CreatedAt",
                table: "MessageTypes",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_MessageTypes_CreatedById",
                table: "MessageTypes",
                column: "CreatedById");

            migrationBuilder.CreateIndex(
                name: "IX_MessageTypes_IsDeleted",
                table: "MessageTypes",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_MessageTypes_UpdatedAt",
                table: "MessageTypes",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_MessageTypes_UpdatedById",
                table: "MessageTypes",
                column: "UpdatedById");

            // PerkTypes likewise gets only the audit indexes.
            migrationBuilder.CreateIndex(
                name: "IX_PerkTypes_CreatedAt",
                table: "PerkTypes",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_PerkTypes_CreatedById",
                table: "PerkTypes",
                column: "CreatedById");

            migrationBuilder.CreateIndex(
                name: "IX_PerkTypes_IsDeleted",
                table: "PerkTypes",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_PerkTypes_UpdatedAt",
                table: "PerkTypes",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_PerkTypes_UpdatedById",
                table: "PerkTypes",
                column: "UpdatedById");

            // These five audit indexes are the only indexes on Settings, and Key has none.
            migrationBuilder.CreateIndex(
                name: "IX_Settings_CreatedAt",
                table: "Settings",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Settings_CreatedById",
                table: "Settings",
                column: "CreatedById");

            migrationBuilder.CreateIndex(
                name: "IX_Settings_IsDeleted",
                table: "Settings",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_Settings_UpdatedAt",
                table: "Settings",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Settings_UpdatedById",
                table: "Settings",
                column: "UpdatedById");

            // Users gets only the audit indexes, and neither ProviderKey nor Email is indexed or
            // made unique.
            migrationBuilder.CreateIndex(
                name: "IX_Users_CreatedAt",
                table: "Users",
                column: "CreatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Users_CreatedById",
                table: "Users",
                column: "CreatedById");

            migrationBuilder.CreateIndex(
                name: "IX_Users_IsDeleted",
                table: "Users",
                column: "IsDeleted");

            migrationBuilder.CreateIndex(
                name: "IX_Users_UpdatedAt",
                table: "Users",
                column: "UpdatedAt");

            migrationBuilder.CreateIndex(
                name: "IX_Users_UpdatedById",
                table: "Users",
                column: "UpdatedById");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up by dropping tables, which also removes their indexes and inserted
            // rows, so no DropIndex or DeleteData calls appear. Tables that hold foreign keys are
            // dropped before the tables they reference. The two children of GameUsers go first,
            // and rolling back loses all stored data.
            migrationBuilder.DropTable(
                name: "GameUserMessages");

            // GameUserPerks goes next, which removes the last dependents of GameUsers and
            // PerkTypes apart from GameUsers' own parents.
            migrationBuilder.DropTable(
                name: "GameUserPerks");

            // Settings has no relations, so its position in this order is not constrained.
            migrationBuilder.DropTable(
                name: "Settings");

            // MessageTypes can be dropped because GameUserMessages, its only dependent, is already
            // gone.
            migrationBuilder.DropTable(
                name: "MessageTypes");

            // GameUsers is dropped after both of its child tables and before Games and Users,
            // which it references.
            migrationBuilder.DropTable(
                name: "GameUsers");

            // PerkTypes can be dropped because GameUserPerks, its only dependent, is already gone.
            migrationBuilder.DropTable(
                name: "PerkTypes");

            // Once GameUsers is gone, nothing references Games or Users, so these two tables are
            // dropped last.
            migrationBuilder.DropTable(
                name: "Games");

            migrationBuilder.DropTable(
                name: "Users");
        }
    }
}
