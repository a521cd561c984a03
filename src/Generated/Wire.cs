/*
 * Declares the JSON wire shapes for multiplayer traffic: one settings record, a set of string
 * enums and a table of size and count limits. Every enum uses JsonStringEnumConverter with
 * JsonStringEnumMemberName, so System.Text.Json writes and reads the listed literal text rather
 * than the C# member name or ordinal. The types hold no logic and share no state, and only the
 * attributes decide the wire form.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>
/// Each positional parameter takes its JSON key from its JsonPropertyName, so renaming the C#
/// parameter leaves the wire key unchanged. GameSettings keeps every value as a raw JsonElement,
/// which lets arbitrary nested JSON pass through without a typed schema.
/// </summary>
public sealed record MatchSettings([property: JsonPropertyName("name")] string Name, [property: JsonPropertyName("maxPlayers")] int MaxPlayers, [property: JsonPropertyName("turnTimerSeconds")] int TurnTimerSeconds, [property: JsonPropertyName("visibility")] MatchVisibility Visibility, [property: JsonPropertyName("gameSettings")] IReadOnlyDictionary<string, JsonElement> GameSettings);

/// <summary>
/// With the converter on the type, a string outside the mapped names fails deserialization instead
/// of becoming a new value, while integer values are still accepted by the converter's default.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BugReportCodec
{
    [JsonStringEnumMemberName("none")]
    None,
    [JsonStringEnumMemberName("brotli")]
    Brotli,
    [JsonStringEnumMemberName("zstd")]
    Zstd,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BugReportMatchType
{
    [JsonStringEnumMemberName("single")]
    Single,
    [JsonStringEnumMemberName("hotseat")]
    Hotseat,
    [JsonStringEnumMemberName("online")]
    Online,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BugReportReceiptStateStored
{
    [JsonStringEnumMemberName("stored")]
    Stored,
    [JsonStringEnumMemberName("omitted")]
    Omitted,
    /// <summary>
    /// The wire text here is snake_case, so it differs from the member name by more than letter
    /// case.
    /// </summary>
    [JsonStringEnumMemberName("not_sent")]
    NotSent,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ErrorCode
{
    [JsonStringEnumMemberName("bad_request")]
    BadRequest,
    [JsonStringEnumMemberName("unauthorized")]
    Unauthorized,
    [JsonStringEnumMemberName("forbidden")]
    Forbidden,
    [JsonStringEnumMemberName("not_found")]
    NotFound,
    [JsonStringEnumMemberName("conflict")]
    Conflict,
    [JsonStringEnumMemberName("validation_failed")]
    ValidationFailed,
    [JsonStringEnumMemberName("payload_too_large")]
    PayloadTooLarge,
    [JsonStringEnumMemberName("rate_limited")]
    RateLimited,
    [JsonStringEnumMemberName("internal")]
    Internal,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum LobbyPlayerLeftEventPayloadReason
{
    [JsonStringEnumMemberName("left")]
    Left,
    [JsonStringEnumMemberName("kicked")]
    Kicked,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MatchStatus
{
    [JsonStringEnumMemberName("lobby")]
    Lobby,
    [JsonStringEnumMemberName("running")]
    Running,
    [JsonStringEnumMemberName("desynced")]
    Desynced,
    [JsonStringEnumMemberName("finished")]
    Finished,
    [JsonStringEnumMemberName("abandoned")]
    Abandoned,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MatchTakeoverVoteCastEventPayloadDecision
{
    [JsonStringEnumMemberName("computer")]
    Computer,
    [JsonStringEnumMemberName("wait")]
    Wait,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MatchVisibility
{
    [JsonStringEnumMemberName("public")]
    Public,
    [JsonStringEnumMemberName("private")]
    Private,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PlayerStatus
{
    [JsonStringEnumMemberName("active")]
    Active,
    /// <summary>
    /// This value is sent as camelCase "takeoverPending", unlike the snake_case strings elsewhere,
    /// and any peer must match that exact spelling.
    /// </summary>
    [JsonStringEnumMemberName("takeoverPending")]
    TakeoverPending,
    [JsonStringEnumMemberName("computer")]
    Computer,
    [JsonStringEnumMemberName("left")]
    Left,
    [JsonStringEnumMemberName("kicked")]
    Kicked,
}

/// <summary>
/// It carries the same two strings as MatchTakeoverVoteCastEventPayloadDecision but is a distinct
/// type, so values must be mapped between the two explicitly.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TakeoverVoteRequestDecision
{
    [JsonStringEnumMemberName("computer")]
    Computer,
    [JsonStringEnumMemberName("wait")]
    Wait,
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TurnStatus
{
    [JsonStringEnumMemberName("open")]
    Open,
    [JsonStringEnumMemberName("sealed")]
    Sealed,
    [JsonStringEnumMemberName("confirmed")]
    Confirmed,
    [JsonStringEnumMemberName("desynced")]
    Desynced,
}

public static class WireLimits
{
    public const int MaxPlayers = 6;
    public const int MinPlayers = 1;
    public const int MatchNameLength = 64;
    public const int DisplayNameLength = 32;
    public const int PasswordMinLength = 6;
    public const int PasswordMaxLength = 128;
    public const int JoinCodeLength = 8;
    public const int TurnTimerMinSeconds = 30;
    /// <summary>
    /// 86400 seconds is 24 hours, and TurnTimerMinSeconds sets the lower bound at 30 seconds.
    /// </summary>
    public const int TurnTimerMaxSeconds = 86400;
    public const int GameSettingsBytes = 8192;
    public const int OrdersMaxOps = 512;
    /// <summary>
    /// 262144 bytes is 256 KiB, and GameSettingsBytes above is 8 KiB.
    /// </summary>
    public const int OrdersBytes = 262144;
    public const int GameSettingsMaxDepth = 16;
    /// <summary>
    /// 1048576 bytes is 1 MiB.
    /// </summary>
    public const int SnapshotBase64Bytes = 1048576;
    public const int EventsPageSize = 200;
    public const int ComlinkMessageLength = 160;
    public const int ChatMessageLength = 160;
    public const int ChatMessagesPerMinute = 10;
    public const int LobbyChatLogEvents = 1000;
}
