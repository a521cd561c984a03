using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Base64 turn snapshot with authoritative version and payload-integrity metadata.
/// </summary>
public sealed record SnapshotView(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("formatVersion")] int FormatVersion,
    [property: JsonPropertyName("protocolVersion")] int ProtocolVersion,
    [property: JsonPropertyName("sessionVersion")] int SessionVersion,
    [property: JsonPropertyName("stateHash")] string StateHash,
    [property: JsonPropertyName("uploadedByPlayerId")] string UploadedByPlayerId,
    [property: JsonPropertyName("uploadedAt")] string UploadedAt,
    [property: JsonPropertyName("body")] string Body);
