using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Caller-private authoritative readback of the current order document, readiness, and document hash.
/// </summary>
public sealed record OwnSubmissionView(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("orders")] OrderDocument Orders,
    [property: JsonPropertyName("ready")] bool Ready,
    [property: JsonPropertyName("ordersHash")] string OrdersHash);
