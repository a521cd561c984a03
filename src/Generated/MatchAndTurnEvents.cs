/*
 * Concrete match event records, each pairing a typed payload with the common MatchEvent fields.
 * Each record forwards Seq, MatchId and CreatedAt to the base constructor along with a fixed
 * event-type string, so callers never supply the type themselves.
 */
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

public sealed record MatchPlayerReturnedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    [property: JsonPropertyName("payload")] MatchPlayerReturnedEventPayload Payload)
    : MatchEvent(Seq, MatchId, CreatedAt, "match.playerReturned");

public sealed record MatchLatePlayerJoinedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    [property: JsonPropertyName("payload")] MatchLatePlayerJoinedEventPayload Payload)
    : MatchEvent(Seq, MatchId, CreatedAt, "match.latePlayerJoined");

/// <summary>
/// The turn events share one shape; they differ only in payload type and type string.
/// </summary>
public sealed record TurnOpenedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    [property: JsonPropertyName("payload")] TurnOpenedEventPayload Payload)
    : MatchEvent(Seq, MatchId, CreatedAt, "turn.opened");

public sealed record TurnDeadlineExtendedEvent(
    int Seq,
    string MatchId,
    string CreatedAt,
    [property: JsonPropertyName("payload")] TurnDeadlineExtendedEventPayload Payload)
    : MatchEvent(Seq, MatchId, CreatedAt, "turn.deadlineExtended");
