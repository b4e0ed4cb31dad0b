/*
 * Configures and runs the game server. It registers the database context and game services per
 * request, SignalR, controllers and an updater background service, and sets up OIDC bearer
 * authentication. It then migrates the database, maps exceptions to HTTP errors and serves the
 * controllers and the WebSocket hub.
 */
using Cloud.Dralenex.Shared.Web.Exceptions;
using Cloud.Dralenex.Shared.Web.Middlewares;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using OfficeTheGathering.Server.Database;
using OfficeTheGathering.Server.Exceptions;
using OfficeTheGathering.Server.Services;
using System.Net;
using System.Text.Json.Serialization;

const string WebSocketHubPath = "/hub";

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddScoped<FullDbContext>();
builder.Services.AddScoped<ProviderIdentityService, OidcIdentityService>();
builder.Services.AddHttpContextAccessor();
builder.Services.AddMemoryCache();
builder.Services.AddScoped<UsersService>();
builder.Services.AddScoped<GamesService>();
builder.Services.AddScoped<SettingsService>();
builder.Services.AddScoped<MessageTypesService>();
builder.Services.AddScoped<PerkTypesService>();
builder.Services.AddScoped<EmailSenderService>();
builder.Services.AddSignalR();
builder.Services.AddControllers()
	.AddJsonOptions(options => options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
builder.Services.AddHostedService<UpdaterService>();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
	.AddJwtBearer(options =>
	{
		IConfigurationSection section = builder.Configuration.GetSection("Authentication:Oidc");
		options.Authority = section["Authority"];
		options.Audience = section["Audience"];
		options.SaveToken = true;
		options.RequireHttpsMetadata = !builder.Environment.IsDevelopment();
		options.TokenValidationParameters.RoleClaimType = "application/role";
		options.Events = new JwtBearerEvents
		{
			OnMessageReceived = context =>
			{
				// WebSocket clients can't set an Authorization header, so requests under /hub take
				// the JWT from the access_token query parameter; other requests keep using the
				// header.
				if (context.Request.Path.StartsWithSegments(WebSocketHubPath))
				{
					context.Token = context.Request.Query["access_token"];
				}
				return Task.CompletedTask;
			}
		};
	});
builder.Services.AddAuthorization();

var app = builder.Build();

// FullDbContext is scoped, so migration runs in a scope of its own, and it finishes before any
// request is served.
using (var scope = app.Services.CreateScope())
{
	scope.ServiceProvider.GetRequiredService<FullDbContext>().Database.Migrate();
}

// Unknown entities become 404; game, aggregate and argument errors become 400 with the exception's
// message; anything else gets no mapping here.
app.UseHttpException(exception => exception switch
{
	EntityNotFoundException => new HttpException(HttpStatusCode.NotFound, exception.Message),
	GameException or AggregateException or ArgumentException => new HttpException(HttpStatusCode.BadRequest, exception.Message),
	_ => null
});
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapHub<WebSocketHub>(WebSocketHubPath);

app.Run();
