using Beldetro.Multiplayer.Generated;
using Beldetro.Multiplayer.Http;

namespace Beldetro.Multiplayer.Session;

/// <summary>
/// Local counterpart of the wire decisions "computer" and "wait".
/// </summary>
public enum TakeoverChoice { Computer, Wait }
