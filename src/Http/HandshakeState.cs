namespace Beldetro.Multiplayer.Http;

/// The instance's clock offset and the one-roundtrip handshake gate.
internal sealed class HandshakeState
{
    private long _offsetTicks;

    /// <summary>Flips once the roundtrip ran.</summary>
    internal volatile bool Complete;

    /// <summary>What the first response's <c>Date</c> told us — the instance's
    /// clock minus ours.</summary>
    internal TimeSpan ServerOffset => TimeSpan.FromTicks(Interlocked.Read(in _offsetTicks));

    /// <summary>What a response's <c>Date</c> told us. The first one taken wholesale — the wire
    /// header is second-granular, so that one reading lands within a second of the real offset;
    /// after that each moves a quarter.</summary>
    internal void ObserveServerDate(DateTimeOffset? served)
    {
        if (served is not { } at)
        {
            return;
        }

        // Positive when the instance's clock runs ahead of ours.
        var sample = (at - DateTimeOffset.UtcNow).Ticks;
        var prior = Interlocked.Read(in _offsetTicks);
        // Zero means no reading yet, so a true zero offset also takes the next sample wholesale.
        // Prior 4s, sample 8s gives 5s.
        var offset = prior == 0 ? sample : prior + (sample - prior) / 4;
        Interlocked.Exchange(ref _offsetTicks, offset);
    }

    internal SemaphoreSlim Gate { get; } = new(1, 1);
}
