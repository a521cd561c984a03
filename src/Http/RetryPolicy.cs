namespace Beldetro.Multiplayer.Http;

/// <summary>How a long-running instruction retries. It runs until the attempts or
/// the wall clock run out: a rate limit (429) is as normal a poll answer as a 204,
/// which is why the policy honours <c>Retry-After</c>.</summary>
public sealed record RetryPolicy(TimeSpan InitialDelay, TimeSpan MaxDelay, int MaxAttempts, TimeSpan? MaxElapsed = null)
{
    /// <summary>The longest <c>Retry-After</c> that is honoured.</summary>
    public static readonly TimeSpan MaxHonouredRetryAfter = TimeSpan.FromMinutes(1);

    /// <summary>How a resumable stream recovers: unbounded attempts within five minutes.</summary>
    public static RetryPolicy Stream { get; } = new(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(15), MaxAttempts: 0, MaxElapsed: TimeSpan.FromMinutes(5));

    /// <summary>How a one-shot request recovers from a network blip or a rate limit: a
    /// blip costs one more attempt; a truly down instance stops the retrying after the
    /// clock budget rather than spinning forever in a user-facing action.</summary>
    public static RetryPolicy Call { get; } = new(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(15), MaxAttempts: 0, MaxElapsed: TimeSpan.FromMinutes(5));

    /// <summary>How long a background task waits out a blip after losing the stream.</summary>
    public static RetryPolicy Background { get; } = new(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(30), MaxAttempts: 4, MaxElapsed: TimeSpan.FromMinutes(2));

    public TimeSpan Backoff(int attempt)
    {
        // Attempts count from 1. Capping the exponent keeps Math.Pow finite for any attempt
        // number.
        var exponent = Math.Min(attempt - 1, 16);
        var ceiling = InitialDelay.TotalMilliseconds * Math.Pow(2, exponent);
        var capped = Math.Min(MaxDelay.TotalMilliseconds, ceiling);
        // Jitter keeps 50–100% of the capped delay. With 1s initial, attempt 3 waits 2–4s; attempt
        // 5 hits the 15s cap and waits 7.5–15s.
        return TimeSpan.FromMilliseconds(capped * (0.5 + Random.Shared.NextDouble() / 2));
    }

    /// <summary>The delay one failed attempt owes the instance: backoff, lifted to
    /// <c>Retry-After</c> where the wire asked for one — honour it, don't hammer a
    /// rate limit — capped at <see cref="MaxHonouredRetryAfter"/>.</summary>
    public TimeSpan DelayAfter(Exception failure, int attempt)
    {
        var backoff = Backoff(attempt);
        // Retry-After can only lengthen the wait, never shorten the backoff. Asked 90s is honoured
        // as 60s.
        return MultiplayerApiException.AnswerIn(failure)?.RetryAfter is not { } asked
            ? backoff
            : (asked < MaxHonouredRetryAfter ? asked : MaxHonouredRetryAfter) is var honoured && honoured > backoff
                ? honoured
                : backoff;
    }

    // Null once attempt or clock budget is spent — the caller keeps the failure.
    public TimeSpan? NextDelay(Exception failure, int attempt, TimeSpan elapsed)
    {
        // MaxAttempts of zero or less puts no limit on the count. Without MaxElapsed as well, only
        // cancellation stops the loop.
        if (MaxAttempts > 0 && attempt >= MaxAttempts)
        {
            return null;
        }

        var delay = DelayAfter(failure, attempt);
        // A wait that would overrun the budget ends the run instead of sleeping only part of it.
        return MaxElapsed is { } budget && elapsed + delay > budget ? null : delay;
    }
}
