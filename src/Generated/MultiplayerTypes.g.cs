#pragma warning disable warnings
namespace Beldetro.Multiplayer.Generated;

/// <summary>Room state plus its current and previous turn.</summary>
public sealed record MatchView(
    [property: System.Text.Json.Serialization.JsonPropertyName("id")] string Id,
    [property: System.Text.Json.Serialization.JsonPropertyName("protocolVersion")] int ProtocolVersion,
    [property: System.Text.Json.Serialization.JsonPropertyName("sessionVersion")] int SessionVersion,
    [property: System.Text.Json.Serialization.JsonPropertyName("status")] MatchStatus Status,
    [property: System.Text.Json.Serialization.JsonPropertyName("settings")] MatchSettings Settings,
    [property: System.Text.Json.Serialization.JsonPropertyName("hostPlayerId")] string HostPlayerId,
    [property: System.Text.Json.Serialization.JsonPropertyName("seed")] int? Seed,
    [property: System.Text.Json.Serialization.JsonPropertyName("currentTurn")] int CurrentTurn,
    [property: System.Text.Json.Serialization.JsonPropertyName("players")] System.Collections.Generic.IReadOnlyList<PlayerView> Players,
    [property: System.Text.Json.Serialization.JsonPropertyName("turn")] TurnView? Turn,
    [property: System.Text.Json.Serialization.JsonPropertyName("previousTurn")] TurnView? PreviousTurn,
    [property: System.Text.Json.Serialization.JsonPropertyName("lastEventSeq")] int LastEventSeq,
    [property: System.Text.Json.Serialization.JsonPropertyName("createdAt")] string CreatedAt);

/// <summary>Public lobby-list entry.</summary>
public sealed record LobbyListing(
    [property: System.Text.Json.Serialization.JsonPropertyName("id")] string Id,
    [property: System.Text.Json.Serialization.JsonPropertyName("joinCode")] string JoinCode,
    [property: System.Text.Json.Serialization.JsonPropertyName("name")] string Name,
    [property: System.Text.Json.Serialization.JsonPropertyName("hostDisplayName")] string HostDisplayName,
    [property: System.Text.Json.Serialization.JsonPropertyName("playerCount")] int PlayerCount,
    [property: System.Text.Json.Serialization.JsonPropertyName("maxPlayers")] int MaxPlayers,
    [property: System.Text.Json.Serialization.JsonPropertyName("passwordProtected")] bool PasswordProtected,
    [property: System.Text.Json.Serialization.JsonPropertyName("status")] MatchStatus Status,
    [property: System.Text.Json.Serialization.JsonPropertyName("sessionVersion")] int SessionVersion,
    [property: System.Text.Json.Serialization.JsonPropertyName("settings")] MatchSettings Settings,
    [property: System.Text.Json.Serialization.JsonPropertyName("availableSlots")] System.Collections.Generic.IReadOnlyList<int> AvailableSlots,
    [property: System.Text.Json.Serialization.JsonPropertyName("availableSeatSummaries")] System.Collections.Generic.IReadOnlyList<AiSeatSummary> AvailableSeatSummaries,
    [property: System.Text.Json.Serialization.JsonPropertyName("createdAt")] string CreatedAt);

/// <summary>Server response describing a player's membership in a match.</summary>
public sealed record MembershipView(
    [property: System.Text.Json.Serialization.JsonPropertyName("match")] MatchView? Match,
    [property: System.Text.Json.Serialization.JsonPropertyName("player")] PlayerView? Player,
    [property: System.Text.Json.Serialization.JsonPropertyName("token")] string? Token,
    [property: System.Text.Json.Serialization.JsonPropertyName("joinCode")] string? JoinCode);
