using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>Chat message submitted to the match.</summary>
public sealed record LobbyChatMessageEventPayload(
    /// <summary>Player who sent the message.</summary>
    [property: JsonPropertyName("playerId")] string PlayerId,
    /// <summary>Message body.</summary>
    [property: JsonPropertyName("text")] string Text);
/// <summary>Chat message submitted to the match.</summary>
public sealed record LobbyChatMessageEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    LobbyChatMessageEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "lobby.chatMessage")
{
    /// <summary>
    /// Declaring Payload explicitly lets the attribute fix its wire name at "payload", whatever
    /// naming policy the serializer uses. The initializer copies the positional parameter, so the
    /// record's constructor and deconstruction stay unchanged. The type string passed to MatchEvent
    /// is fixed for this record and never comes from the payload.
    /// </summary>
    [JsonPropertyName("payload")]
    public LobbyChatMessageEventPayload Payload { get; init; } = Payload;
}

/// <summary>The match host changed.</summary>
public sealed record LobbyHostChangedEventPayload(
    /// <summary>Newly active host player id.</summary>
    [property: JsonPropertyName("hostPlayerId")] string HostPlayerId);
/// <summary>The match host changed.</summary>
public sealed record LobbyHostChangedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    LobbyHostChangedEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "lobby.hostChanged")
{
    /// <summary>
    /// Same pattern as the chat event: this explicit property pins the JSON name to "payload" and
    /// takes its value from the positional parameter.
    /// </summary>
    [JsonPropertyName("payload")]
    public LobbyHostChangedEventPayload Payload { get; init; } = Payload;
}

/// <summary>Match began; deterministic start parameters issued once.</summary>
public sealed record MatchStartedEventPayload(
    /// <summary>RNG seed for the match run.</summary>
    [property: JsonPropertyName("seed")] int Seed,
    /// <summary>Players taking part in the match.</summary>
    [property: JsonPropertyName("players")] IReadOnlyList<PlayerView> Players);
/// <summary>Match began; deterministic start parameters issued once.</summary>
public sealed record MatchStartedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    MatchStartedEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "match.started")
{
    /// <summary>
    /// The seed and player list reach clients only through this payload. Renaming the JSON name
    /// breaks every reader of "match.started".
    /// </summary>
    [JsonPropertyName("payload")]
    public MatchStartedEventPayload Payload { get; init; } = Payload;
}

/// <summary>Lifecycle status moved to a new value.</summary>
public sealed record MatchStatusChangedEventPayload(
    /// <summary>New lifecycle status.</summary>
    [property: JsonPropertyName("status")] MatchStatus Status);
/// <summary>Lifecycle status moved to a new value.</summary>
public sealed record MatchStatusChangedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    MatchStatusChangedEventPayload Payload) : MatchEvent(Seq, MatchId, CreatedAt, "match.statusChanged")
{
    /// <summary>
    /// Status is serialized through MatchStatus. How the enum appears on the wire depends on that
    /// type's converter, not on this property.
    /// </summary>
    [JsonPropertyName("payload")]
    public MatchStatusChangedEventPayload Payload { get; init; } = Payload;
}

/// <summary>An idle player should be replaced by the AI bot via host vote.</summary>
public sealed record MatchTakeoverVoteRequestedEventPayload(
    /// <summary>Player flagged for takeover.</summary>
    [property: JsonPropertyName("playerId")] string PlayerId,
    /// <summary>Match turn at which the flag fired.</summary>
    [property: JsonPropertyName("turn")] int Turn);
