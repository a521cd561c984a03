using System.Diagnostics;

namespace Beldetro.Multiplayer.Http;

/// <summary>The failures the retry ladder stands on, and the loop that stands on
/// them.</summary>
public static class TransientFailure
{
    /// <summary>A blip, not a verdict.</summary>
    public static bool IsTransient(Exception exception) => exception switch
    {
        // HTTP protocol: an answer that doesn't end the stream is worth another try.
        MultiplayerApiException x => !x.EndsTheStream,
        MultiplayerTimeoutException => true,
        HttpRequestException => true,
        IOException => true,
        _ => false,
    };

    /// <summary>Whether an exhausted run's failure is itself retryable: transient →
    /// a later pass may ask again.</summary>
    public static bool CanRetryAfterExhaustion(Exception exception)
        => exception is RetryExhaustedException { LastError: var last } && IsTransient(last);

    /// <summary>Retry one call while it fails transiently — until the policy's attempt
    /// or clock budget is spent, or the user cancels.</summary>
    public static async Task<T> CallAsync<T>(Func<CancellationToken, Task<T>> call, RetryPolicy policy, Action<Exception, int>? onRetry, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(call);
        ArgumentNullException.ThrowIfNull(policy);

        // Elapsed covers time spent inside calls as well as in the waits.
        var started = Stopwatch.StartNew();
        var attempt = 1;
        while (true)
        {
            // Checked before every attempt, including the first.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                return await call(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (IsTransient(ex))
            {
                if (policy.NextDelay(ex, attempt, started.Elapsed) is not { } wait)
                {
                    // The attempt count includes the one that just failed.
                    throw new RetryExhaustedException(attempt, started.Elapsed, ex);
                }

                // Fires only when another attempt will follow, with the number of the attempt that
                // failed.
                onRetry?.Invoke(ex, attempt);
                // Cancelling during the wait throws out of the loop instead of retrying.
                await Task.Delay(wait, cancellationToken).ConfigureAwait(false);
            }

            attempt++;
        }
    }
}
