/*
 * Payload records for match and turn events, each binding its properties to camelCase JSON keys
 * through JsonPropertyName for System.Text.Json. Deadlines are carried as raw strings and are not
 * parsed or checked here.
 */
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

public sealed record MatchLatePlayerJoinedEventPayload(
    [property: JsonPropertyName("playerId")] string PlayerId,
    [property: JsonPropertyName("slot")] int Slot);

public sealed record TurnOpenedEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("deadlineAt")] string DeadlineAt);

public sealed record TurnDeadlineExtendedEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("deadlineAt")] string DeadlineAt);

/// <summary>
/// Readiness is reported per player for one turn, identified by Turn and PlayerId.
/// </summary>
public sealed record TurnReadinessEventPayload(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("playerId")] string PlayerId,
    [property: JsonPropertyName("ready")] bool Ready);
