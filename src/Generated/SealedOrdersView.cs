using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Set of sealed player orders assembled after the active turn closes.
/// </summary>
public sealed record SealedOrdersView(
    [property: JsonPropertyName("turn")] int Turn,
    [property: JsonPropertyName("orderSetHash")] string OrderSetHash,
    [property: JsonPropertyName("players")] IReadOnlyList<SealedPlayerOrders> Players);

/// <summary>
/// One player's sealed order document within a closed turn.
/// </summary>
public sealed record SealedPlayerOrders(
    [property: JsonPropertyName("playerId")] string PlayerId,
    [property: JsonPropertyName("slot")] int Slot,
    [property: JsonPropertyName("orders")] OrderDocument Orders,
    [property: JsonPropertyName("ordersHash")] string OrdersHash);
