namespace Beldetro.Multiplayer.Http;

/// <summary>There is nothing to send or nothing to reply.</summary>
public readonly record struct Unit
{
    /// <summary>
    /// The only value, so every Unit equals every other.
    /// </summary>
    public static Unit Value => default;
}
