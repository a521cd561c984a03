using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace MultiplayerClient.Tests;

/// <summary>The stand-in server, started once in-process on 127.0.0.1 with port 0, and clients
/// made as a game makes them.</summary>
internal static class Server
{
    private static readonly Lazy<Task<Uri>> Started = new(async () =>
    {
        var app = StandInServer.StandIn.Create(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        await app.StartAsync();
        return new Uri(app.Urls.First());
    });

    public static async Task<MultiplayerHttpClient> Client(HttpMessageHandler? handler = null) =>
        new(handler is null ? MultiplayerClientOptions.CreateHttpClient() : MultiplayerClientOptions.CreateHttpClient(handler), new MultiplayerClientOptions(await Started.Value));

    public static MatchSettings Settings(string name, int maxPlayers = 4) =>
        new(name, maxPlayers, 60, MatchVisibility.Public, new Dictionary<string, JsonElement>());

    /// <summary>A host's match with a second player joined by code, started when asked: (host, guest,
    /// the guest's membership).</summary>
    public static async Task<(MultiplayerHttpClient Host, MultiplayerHttpClient Guest, MembershipView Guesting)> Lobby(string name, bool start = false)
    {
        var host = await Client();
        var created = await host.CreateMatch(new CreateMatchRequest(Settings(name), "Host"));
        var guest = await Client();
        var guesting = await guest.JoinMatch(new JoinMatchRequest(created.JoinCode!, "Guest"));
        if (start)
        {
            await host.StartMatch(created.Match!.Id);
        }

        return (host, guest, guesting);
    }
}

/// <summary>Passes requests on, noting each path, and shifts each response's Date by the next
/// of the given offsets (the last one repeats).</summary>
internal sealed class Recorder(params TimeSpan[] dateShifts) : DelegatingHandler(new SocketsHttpHandler())
{
    private int _answered;

    public ConcurrentQueue<string> Paths { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Paths.Enqueue(request.RequestUri!.AbsolutePath);
        var response = await base.SendAsync(request, cancellationToken);
        var shift = dateShifts.Length == 0 ? TimeSpan.Zero : dateShifts[Math.Min(Interlocked.Increment(ref _answered), dateShifts.Length) - 1];
        response.Headers.Date += shift;
        return response;
    }
}

/// <summary>Answers every request itself with one status and body, noting each address asked for.</summary>
internal sealed class Answering(HttpStatusCode status, string body) : HttpMessageHandler
{
    public ConcurrentQueue<Uri> Uris { get; } = new();

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Uris.Enqueue(request.RequestUri!);
        return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
    }
}
