// Stand-in for the game's server: start-up, port setting and the endpoint table.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public class Server : IDisposable
    {
        public WebApplication app;
        public State state;
        public string url;

        // A given state makes a restart of the same server (tests: the server goes away and comes back).
        public static Server Start(int port, string dataFile = null, State state = null)
        {
            state ??= new State(Data.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Services.AddSignalR();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1)); // open hub connections don't hold a stop for 30 s
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            var api = new Api(app, state);
            StartupEndpoints.Map(api);
            AccountEndpoints.Map(api);
            ShopsEndpoints.Map(api);
            LevelsEndpoints.Map(api);
            MarketEndpoints.Map(api);
            AdsEndpoints.Map(api);
            ProfileEndpoints.Map(api);
            SupportEndpoints.Map(api);
            GroupsEndpoints.Map(api);
            GroupGamesEndpoints.Map(api);
            HomeEndpoints.Map(api);
            app.MapGet("/images/{**path}", () => Microsoft.AspNetCore.Http.Results.Bytes(HomeEndpoints.BlankPng, "image/png"));
            GamesEndpoints.Map(api);
            UsersEndpoints.Map(api);
            GameHub.Map(app, state);
            app.MapHub<GroupHub>("/signalr/group");
            state.groupHub = app.Services.GetRequiredService<IHubContext<GroupHub>>();
            app.Start();
            return new Server { app = app, state = state, url = app.Urls.First() };
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port"), d = Array.IndexOf(args, "--data");
            var port = i >= 0 ? args[i + 1] : Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5080";
            using var server = Start(int.Parse(port), d >= 0 ? args[d + 1] : null);
            Console.WriteLine($"GameServer listening on {server.url}");
            server.app.WaitForShutdown();
        }
    }
}
