using System.Net.Http.Headers;

namespace Beldetro.Multiplayer.Http;

/// <summary>
/// Thrown when request retries run out; Attempts and Elapsed describe the failed run.
/// </summary>
public sealed class RetryExhaustedException : Exception
{
    public int Attempts { get; }
    public TimeSpan Elapsed { get; }
    public Exception? LastError { get; }
}

/// <summary>
/// Thrown when a request's deadline passes.
/// </summary>
public sealed class MultiplayerTimeoutException : Exception
{
    public TimeSpan Deadline { get; }
}
