using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// One player's orders for a turn. Each op travels with its "op" name, so a document of a
/// cancelCommand and a queueHire reads back as those two records, in the order given.
/// </summary>
public sealed record OrderDocument(
    [property: JsonPropertyName("ops")] IReadOnlyList<OrderOp> Ops);
