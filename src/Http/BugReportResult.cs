using Beldetro.Multiplayer.Generated;

namespace Beldetro.Multiplayer.Http;

/// <summary>
/// What a bug report came to: the service's receipt, or the reason it failed. Exactly one is set.
/// </summary>
public sealed record BugReportResult(BugReportReceipt? Receipt, BugReportFailure? Failure);
