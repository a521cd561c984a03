// Creates a match, lists the lobbies and joins the match from a second client by its join code.
// Usage: dotnet run --project example -- http://127.0.0.1:5080
using System.Text.Json;
using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

// The server's base URI comes from the first argument, or the local default if none is given.
var options = new MultiplayerClientOptions(new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:5080"));
// Two clients are needed because each keeps the token of the player it seated, so host and guest
// cannot share one.
var host = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(), options);
var guest = new MultiplayerHttpClient(MultiplayerClientOptions.CreateHttpClient(), options);

var settings = new MatchSettings("Harbour run", 4, 120, MatchVisibility.Public, new Dictionary<string, JsonElement>());
var created = await host.CreateMatch(new CreateMatchRequest(settings, "Ann"));
// Match and JoinCode are nullable in the reply, and a successful create is relied on to fill them.
Console.WriteLine($"Created match {created.Match!.Id} with join code {created.JoinCode}");

foreach (var lobby in (await host.ListLobbies()).Matches)
{
    Console.WriteLine($"Lobby \"{lobby.Name}\" hosted by {lobby.HostDisplayName}: {lobby.PlayerCount}/{lobby.MaxPlayers} players, {lobby.Status}, free slots [{string.Join(", ", lobby.AvailableSlots)}]");
}

// The guest needs only the join code from the host's reply, never the match id.
var joined = await guest.JoinMatch(new JoinMatchRequest(created.JoinCode!, "Bo"));
Console.WriteLine($"Bo joined in slot {joined.Player!.Slot}; the match now seats {string.Join(", ", joined.Match!.Players.Select(p => p.DisplayName))}");
Console.WriteLine($"Server clock offset: {host.ServerOffset.TotalSeconds:0.0}s");
