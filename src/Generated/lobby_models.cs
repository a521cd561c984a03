/*
 * Declares immutable records that fix the JSON shape of a lobby snapshot upload and of read views
 * for a player and a turn. The JsonPropertyName attributes set the JSON keys, so renaming a C#
 * member leaves the JSON unchanged, but editing an attribute string changes the wire format.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// ProtocolVersion and SessionVersion are left out of the output entirely when null; every other
/// member is always written.
/// </summary>
public sealed record UploadSnapshotRequest(
    [property: JsonPropertyName("turn")]
    int Turn,

    [property: JsonPropertyName("formatVersion")]
    int FormatVersion,

    [property: JsonPropertyName("protocolVersion")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    int? ProtocolVersion,

    [property: JsonPropertyName("sessionVersion")]
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    int? SessionVersion,

    [property: JsonPropertyName("stateHash")]
    string StateHash,

    [property: JsonPropertyName("body")]
    string Body,

    [property: JsonPropertyName("seatSummaries")]
    IReadOnlyList<AiSeatSummary> SeatSummaries);

/// <summary>
/// No range or uniqueness is enforced here for Slot or PortraitId.
/// </summary>
public sealed record PlayerView(
    [property: JsonPropertyName("id")]
    string Id,

    [property: JsonPropertyName("slot")]
    int Slot,

    [property: JsonPropertyName("displayName")]
    string DisplayName,

    [property: JsonPropertyName("portraitId")]
    int PortraitId,

    [property: JsonPropertyName("status")]
    PlayerStatus Status,

    [property: JsonPropertyName("isHost")]
    bool IsHost);

/// <summary>
/// Timestamps stay strings, so callers must parse them; DeadlineAt, SealedAt and OrderSetHash have
/// no ignore condition and serialize as explicit null.
/// </summary>
public sealed record TurnView(
    [property: JsonPropertyName("number")]
    int Number,

    [property: JsonPropertyName("status")]
    TurnStatus Status,

    [property: JsonPropertyName("openedAt")]
    string OpenedAt,

    [property: JsonPropertyName("deadlineAt")]
    string? DeadlineAt,

    [property: JsonPropertyName("sealedAt")]
    string? SealedAt,

    [property: JsonPropertyName("orderSetHash")]
    string? OrderSetHash,

    [property: JsonPropertyName("readyPlayerIds")]
    IReadOnlyList<string> ReadyPlayerIds,

    [property: JsonPropertyName("reportedPlayerIds")]
    IReadOnlyList<string> ReportedPlayerIds);
