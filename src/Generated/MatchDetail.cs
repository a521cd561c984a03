using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Canonical match detail envelope returned by match management/read endpoints.
/// </summary>
public sealed record MatchDetail(
    [property: JsonPropertyName("match")] MatchView Match,
    [property: JsonPropertyName("joinCode")] string JoinCode,
    [property: JsonPropertyName("you")] string You);
