using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Lightweight lobby projection returned by the player-facing lobby listing endpoint.
/// </summary>
public sealed record LobbyList(
    [property: JsonPropertyName("matches")] IReadOnlyList<LobbyListing> Matches);
