using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>Body of <c>POST /handshake</c>: the protocol revision the client speaks.</summary>
public sealed record HandshakeRequest(
    [property: JsonPropertyName("protocolVersion")] int ProtocolVersion);

/// <summary>Body of <c>POST /matches</c>. A null Password makes an open match and is left out
/// of the JSON.</summary>
public sealed record CreateMatchRequest(
    [property: JsonPropertyName("settings")] MatchSettings Settings,
    [property: JsonPropertyName("displayName")] string DisplayName,
    [property: JsonPropertyName("password")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string? Password = null);

/// <summary>Body of <c>POST /matches/join</c>: a lobby found by its join code.</summary>
public sealed record JoinMatchRequest(
    [property: JsonPropertyName("joinCode")] string JoinCode,
    [property: JsonPropertyName("displayName")] string DisplayName,
    [property: JsonPropertyName("password")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string? Password = null);

/// <summary>Body of <c>POST /matches/join-running</c>: the computer-held seat at Slot of the
/// running match with this join code.</summary>
public sealed record JoinRunningMatchRequest(
    [property: JsonPropertyName("joinCode")] string JoinCode,
    [property: JsonPropertyName("slot")] int Slot,
    [property: JsonPropertyName("displayName")] string DisplayName,
    [property: JsonPropertyName("password")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    string? Password = null);

/// <summary>Body of <c>PUT /matches/:matchId/profile</c>.</summary>
public sealed record UpdatePlayerProfileRequest(
    [property: JsonPropertyName("displayName")] string DisplayName,
    [property: JsonPropertyName("portraitId")] int PortraitId);

/// <summary>Body of <c>POST /matches/:matchId/chat</c>.</summary>
public sealed record PostChatMessageRequest(
    [property: JsonPropertyName("text")] string Text);

/// <summary>Body of <c>POST /matches/:matchId/players/:playerId/takeover-vote</c>.</summary>
public sealed record TakeoverVoteRequest(
    [property: JsonPropertyName("decision")] TakeoverVoteRequestDecision Decision);

/// <summary>Body of <c>PUT /matches/:matchId/turns/:turn/orders</c>: the whole document, which
/// replaces any earlier one, and whether the player is done with the turn.</summary>
public sealed record SubmitOrdersRequest(
    [property: JsonPropertyName("orders")] OrderDocument Orders,
    [property: JsonPropertyName("ready")] bool Ready);

/// <summary>Body of <c>POST /matches/:matchId/turns/:turn/report</c>: the caller's state hash
/// after playing the sealed orders.</summary>
public sealed record ReportTurnRequest(
    [property: JsonPropertyName("stateHash")] string StateHash);

/// <summary>Answer of <c>GET /matches/:matchId/events</c>: one page, oldest first.</summary>
public sealed record ListEventsResponse(
    [property: JsonPropertyName("events")] IReadOnlyList<MatchEvent> Events);
