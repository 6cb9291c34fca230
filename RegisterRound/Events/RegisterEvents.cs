using Prism.Events;

namespace RegisterRound.Events
{
    /// <summary>
    /// The new-card dialog is gone; the register screen may open dialogs again.
    /// </summary>
    public class ResetOpenDialogCounterEvent : PubSubEvent { }

    /// <summary>
    /// A complete card number typed into the card-number control.
    /// </summary>
    public class CardNumberEvent : PubSubEvent<string> { }
}
