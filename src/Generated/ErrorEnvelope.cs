using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// The body of every non-success answer: {"error":{"code","message","details"}}.
/// </summary>
public sealed record ErrorEnvelope(
    [property: JsonPropertyName("error")] ErrorEnvelopeError Error);

/// <summary>
/// The error itself; Details is null when the service gave no structured reason.
/// </summary>
public sealed record ErrorEnvelopeError(
    [property: JsonPropertyName("code")] ErrorCode Code,
    [property: JsonPropertyName("message")] string Message,
    [property: JsonPropertyName("details")] ErrorEnvelopeErrorDetails? Details);
