/*
 * Pins down RetryPolicy and TransientFailure: how a delay is computed, when attempt and
 * elapsed-time budgets end a run, and which failures are retried or passed straight through. Quick
 * keeps waits to a few milliseconds so the loop tests finish fast.
 */
using System.Net;
using Beldetro.Multiplayer.Http;

namespace MultiplayerClient.Tests;

public class RetryTests
{
    /// <summary>
    /// Three attempts with 1–4ms backoff: failures on attempts 1 and 2 may be retried, a failure on
    /// attempt 3 ends the run.
    /// </summary>
    private static readonly RetryPolicy Quick = new(TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(4), MaxAttempts: 3);

    /// <summary>
    /// Builds a server answer carrying only a status code and an optional Retry-After, the two
    /// inputs the retry decisions read.
    /// </summary>
    private static MultiplayerApiException Answer(HttpStatusCode status, TimeSpan? retryAfter = null) =>
        new(status, null, status.ToString(), null, retryAfter);

    [Fact]
    public void RetryAfterOnlyLengthensTheWaitUpToAMinute()
    {
        var policy = new RetryPolicy(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(15), MaxAttempts: 0);
        // A 90s Retry-After is capped at one minute.
        Assert.Equal(TimeSpan.FromMinutes(1), policy.DelayAfter(Answer(HttpStatusCode.TooManyRequests, TimeSpan.FromSeconds(90)), 1));
        // The Retry-After of an answer wrapped in RetryExhaustedException is still honoured, here
        // 20s.
        Assert.Equal(TimeSpan.FromSeconds(20), policy.DelayAfter(new RetryExhaustedException(1, TimeSpan.Zero, Answer(HttpStatusCode.TooManyRequests, TimeSpan.FromSeconds(20))), 1));
        // Attempt 5 backs off 7.5-15s, which a 1ms Retry-After does not shorten.
        Assert.InRange(policy.DelayAfter(Answer(HttpStatusCode.TooManyRequests, TimeSpan.FromMilliseconds(1)), 5), TimeSpan.FromSeconds(7.5), TimeSpan.FromSeconds(15));
    }

    [Fact]
    public void BudgetsEndARun()
    {
        var blip = new IOException();
        Assert.NotNull(Quick.NextDelay(blip, 2, TimeSpan.Zero));
        Assert.Null(Quick.NextDelay(blip, 3, TimeSpan.Zero));
        var clock = new RetryPolicy(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), MaxAttempts: 0, MaxElapsed: TimeSpan.FromSeconds(10));
        // MaxAttempts 0 sets no attempt limit, since attempt 50 still gets a delay; only the 10s
        // MaxElapsed applies.
        Assert.NotNull(clock.NextDelay(blip, 50, TimeSpan.FromSeconds(8)));
        // With delays capped at 1s, 8s elapsed still leaves room but 9.6s does not, so the elapsed
        // budget ends the run.
        Assert.Null(clock.NextDelay(blip, 50, TimeSpan.FromSeconds(9.6)));
    }

    [Fact]
    public async Task TransientFailuresAreRetriedUntilTheBudgetIsSpent()
    {
        var calls = 0;
        var retried = new List<int>();
        // The call throws on calls 1 and 2 and returns 3 on the third; the retry callback receives
        // the number of each attempt that failed.
        var value = await TransientFailure.CallAsync(_ => ++calls < 3 ? throw new HttpRequestException() : Task.FromResult(calls), Quick, (_, attempt) => retried.Add(attempt), CancellationToken.None);
        Assert.Equal(3, value);
        Assert.Equal([1, 2], retried);

        var busy = Answer(HttpStatusCode.ServiceUnavailable);
        // A 503 on every call uses all three attempts, then surfaces as RetryExhaustedException
        // holding the final error.
        var exhausted = await Assert.ThrowsAsync<RetryExhaustedException>(() => TransientFailure.CallAsync<int>(_ => throw busy, Quick, null, CancellationToken.None));
        Assert.Equal(3, exhausted.Attempts);
        Assert.Same(busy, exhausted.LastError);
        // A 503 that ran out of budget may still be retried later; the 404 case below may not.
        Assert.True(TransientFailure.CanRetryAfterExhaustion(exhausted));
    }

    [Fact]
    public async Task AVerdictPassesStraightThroughAndCancellationStopsTheLoop()
    {
        var calls = 0;
        var notFound = Answer(HttpStatusCode.NotFound);
        // A 404 is a verdict, not a transient failure, so the same exception is rethrown after a
        // single call.
        Assert.Same(notFound, await Assert.ThrowsAsync<MultiplayerApiException>(() => TransientFailure.CallAsync<int>(_ => { calls++; throw notFound; }, Quick, null, CancellationToken.None)));
        Assert.Equal(1, calls);
        Assert.False(TransientFailure.CanRetryAfterExhaustion(new RetryExhaustedException(1, TimeSpan.Zero, notFound)));

        using var cancel = new CancellationTokenSource();
        var slow = new RetryPolicy(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1), MaxAttempts: 0);
        // The one-minute wait is cut short when the callback cancels the token 10ms in; ThrowsAny
        // also accepts TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => TransientFailure.CallAsync<int>(_ => throw new IOException(), slow, (_, _) => cancel.CancelAfter(10), cancel.Token));
    }
}
