/*
 * Holds the protocol version as a compile-time constant, which gets inlined into callers.
 */
namespace Beldetro.Multiplayer.Protocol;

public static class MultiplayerProtocolVersion
{
    public const int Current = 28;
}
