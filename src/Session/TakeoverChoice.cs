using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace Beldetro.Multiplayer.Session;

/// <summary>
/// Local counterpart of the wire decisions "computer" and "wait".
/// </summary>
public enum TakeoverChoice { Computer, Wait }

/// <summary>
/// Maps the caller's choice to the wire decision: Computer is sent as "computer", Wait as "wait".
/// </summary>
internal static class TakeoverChoiceWire
{
    internal static TakeoverVoteRequestDecision ToWire(this TakeoverChoice choice) => choice switch
    {
        TakeoverChoice.Computer => TakeoverVoteRequestDecision.Computer,
        TakeoverChoice.Wait => TakeoverVoteRequestDecision.Wait,
        _ => throw new ArgumentOutOfRangeException(nameof(choice), choice, null),
    };
}
