namespace Beldetro.Multiplayer.Http;

/// <summary>
/// Thrown when request retries run out; Attempts and Elapsed describe the failed run.
/// </summary>
public sealed class RetryExhaustedException : Exception
{
    /// <summary>
    /// Three attempts over 7.5 seconds that ended on a 503 read "Gave up after 3 attempts in
    /// 7.5s", with the 503 as both LastError and InnerException.
    /// </summary>
    public RetryExhaustedException(int attempts, TimeSpan elapsed, Exception? lastError)
        : base($"Gave up after {attempts} attempts in {elapsed.TotalSeconds:0.#}s", lastError)
    {
        Attempts = attempts;
        Elapsed = elapsed;
        LastError = lastError;
    }

    public int Attempts { get; }
    public TimeSpan Elapsed { get; }
    public Exception? LastError { get; }
}

/// <summary>
/// Thrown when a request's deadline passes.
/// </summary>
public sealed class MultiplayerTimeoutException : Exception
{
    public MultiplayerTimeoutException(TimeSpan deadline)
        : base($"No answer within {deadline.TotalSeconds:0.#}s")
    {
        Deadline = deadline;
    }

    public TimeSpan Deadline { get; }
}
