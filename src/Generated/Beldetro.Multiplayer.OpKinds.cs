/*
 * Defines the order records a player can submit, one sealed record per kind of order, each
 * deriving from OrderOp and passing its player number and a fixed kind string such as
 * "submitCommand" to the base constructor. Payload properties carry JSON names, so each serializes
 * under the camel-case key shown in its attribute. Every record pairs its constructor with a
 * Deconstruct whose out parameters come in the same order, so a value built as new
 * CancelCommandOp(2, 7) deconstructs back to Player 2 and Gang 7.
 */
#nullable enable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Beldetro.Multiplayer.Generated;

/// <summary>Submit a command for a gang</summary>
public sealed record SubmitCommandOp : OrderOp
{
    [JsonPropertyName("gang")]
    public int Gang { get; init; }

    [JsonPropertyName("action")]
    public int Action { get; init; }

    /// <summary>
    /// The null! initializer only silences the nullable warning; the constructor stores whatever
    /// Target it receives, null included.
    /// </summary>
    [JsonPropertyName("target")]
    public CommandTarget Target { get; init; } = null!;

    [JsonPropertyName("repeat")]
    public bool Repeat { get; init; }

    /// <summary>
    /// The secondary, tertiary and quaternary targets are nullable and stay null when a command
    /// uses fewer targets.
    /// </summary>
    [JsonPropertyName("secondaryTarget")]
    public CommandTarget? SecondaryTarget { get; init; }

    [JsonPropertyName("tertiaryTarget")]
    public CommandTarget? TertiaryTarget { get; init; }

    [JsonPropertyName("quaternaryTarget")]
    public CommandTarget? QuaternaryTarget { get; init; }

    /// <summary>
    /// Parameters share the property names, so the body needs this. to tell the property from the
    /// parameter; the parameter order here is the order Deconstruct hands values back.
    /// </summary>
    public SubmitCommandOp(int Player, int Gang, int Action, CommandTarget Target, bool Repeat, CommandTarget? SecondaryTarget, CommandTarget? TertiaryTarget, CommandTarget? QuaternaryTarget)
        : base(Player, "submitCommand")
    {
        this.Gang = Gang;
        this.Action = Action;
        this.Target = Target;
        this.Repeat = Repeat;
        this.SecondaryTarget = SecondaryTarget;
        this.TertiaryTarget = TertiaryTarget;
        this.QuaternaryTarget = QuaternaryTarget;
    }

    /// <summary>
    /// Allows var (p, g, a, t, r, t2, t3, t4) = op; the variables receive values in the
    /// constructor's order, ending with the three optional targets.
    /// </summary>
    public void Deconstruct(out int Player, out int Gang, out int Action, out CommandTarget Target, out bool Repeat, out CommandTarget? SecondaryTarget, out CommandTarget? TertiaryTarget, out CommandTarget? QuaternaryTarget)
    {
        Player = this.Player;
        Gang = this.Gang;
        Action = this.Action;
        Target = this.Target;
        Repeat = this.Repeat;
        SecondaryTarget = this.SecondaryTarget;
        TertiaryTarget = this.TertiaryTarget;
        QuaternaryTarget = this.QuaternaryTarget;
    }
}

/// <summary>Cancel a gang's queued command</summary>
public sealed record CancelCommandOp : OrderOp
{
    [JsonPropertyName("gang")]
    public int Gang { get; init; }

    /// <summary>
    /// The kind string "cancelCommand" is the only thing that sets this apart from other
    /// single-gang orders in the base.
    /// </summary>
    public CancelCommandOp(int Player, int Gang)
        : base(Player, "cancelCommand")
    {
        this.Gang = Gang;
    }

    public void Deconstruct(out int Player, out int Gang)
    {
        Player = this.Player;
        Gang = this.Gang;
    }
}

/// <summary>Queue a gang hire for the locked arrival time</summary>
public sealed record QueueHireOp : OrderOp
{
    [JsonPropertyName("gangDefinitionId")]
    public int GangDefinitionId { get; init; }

    [JsonPropertyName("sectorId")]
    public int SectorId { get; init; }

    /// <summary>
    /// Both ids are plain ints; the constructor checks neither one.
    /// </summary>
    public QueueHireOp(int Player, int GangDefinitionId, int SectorId)
        : base(Player, "queueHire")
    {
        this.GangDefinitionId = GangDefinitionId;
        this.SectorId = SectorId;
    }

    public void Deconstruct(out int Player, out int GangDefinitionId, out int SectorId)
    {
        Player = this.Player;
        GangDefinitionId = this.GangDefinitionId;
        SectorId = this.SectorId;
    }
}

/// <summary>Snub a pending hire offer</summary>
public sealed record SnubHireOfferOp : OrderOp
{
    [JsonPropertyName("gangDefinitionId")]
    public int GangDefinitionId { get; init; }

    public SnubHireOfferOp(int Player, int GangDefinitionId)
        : base(Player, "snubHireOffer")
    {
        this.GangDefinitionId = GangDefinitionId;
    }

    public void Deconstruct(out int Player, out int GangDefinitionId)
    {
        Player = this.Player;
        GangDefinitionId = this.GangDefinitionId;
    }
}

/// <summary>Dismiss the active notification</summary>
public sealed record DismissNotificationOp : OrderOp
{
    /// <summary>
    /// Carries no payload beyond the player, so its only data is the kind string
    /// "dismissNotification" given to the base.
    /// </summary>
    public DismissNotificationOp(int Player)
        : base(Player, "dismissNotification")
    {
    }

    public void Deconstruct(out int Player)
    {
        Player = this.Player;
    }
}

/// <summary>Send a comlink message to one or more players</summary>
public sealed record SendComlinkMessageOp : OrderOp
{
    [JsonPropertyName("recipients")]
    public IReadOnlyList<int> Recipients { get; init; } = null!;

    [JsonPropertyName("text")]
    public string Text { get; init; } = null!;

    /// <summary>
    /// Neither the recipient count nor the text is checked here, so an empty list or empty string
    /// is accepted as given.
    /// </summary>
    public SendComlinkMessageOp(int Player, IReadOnlyList<int> Recipients, string Text)
        : base(Player, "sendComlinkMessage")
    {
        // The list reference is stored as passed, so the record and the caller share the same list
        // object.
        this.Recipients = Recipients;
        this.Text = Text;
    }

    public void Deconstruct(out int Player, out IReadOnlyList<int> Recipients, out string Text)
    {
        Player = this.Player;
        Recipients = this.Recipients;
        Text = this.Text;
    }
}

/// <summary>Mark a received comlink thread as read</summary>
public sealed record MarkComlinkReadOp : OrderOp
{
    /// <summary>
    /// Sequence is the number that identifies the comlink thread being marked as read.
    /// </summary>
    [JsonPropertyName("sequence")]
    public int Sequence { get; init; }

    public MarkComlinkReadOp(int Player, int Sequence)
        : base(Player, "markComlinkRead")
    {
        this.Sequence = Sequence;
    }

    public void Deconstruct(out int Player, out int Sequence)
    {
        Player = this.Player;
        Sequence = this.Sequence;
    }
}
