/*
 * Declares the Prism pub/sub events that connect the modules. Publishers and subscribers meet only
 * through the shared event aggregator, and each type argument is the payload.
 * DialogMessageParameter and MetaTag are the payloads for messages and for the product a selling
 * button sells.
 */
using System.Windows;
using System.Windows.Media;
using Prism.Events;
using SystemCard.Base.Classes;

namespace SystemCard.Base.Events
{
    /// <summary>
    /// Events without a type argument only signal that something happened; subscribers receive no
    /// data.
    /// </summary>
    public class GotoEvent : PubSubEvent { }
    public class CardInsertedEvent : PubSubEvent { }
    public class CardEjectedEvent : PubSubEvent { }
    public class CloseEvent : PubSubEvent { }
    public class SellMandantCardEvent : PubSubEvent<MetaTag> { }
    public class SellingViewResetEvent : PubSubEvent { }
    /// <summary>
    /// ShellViewModel shows this payload in a MessageBox only when ShowInMessageBox is true.
    /// </summary>
    public class EnterNewCardEvent : PubSubEvent<DialogMessageParameter> { }
    public class EnterInvalidCardEvent : PubSubEvent<DialogMessageParameter> { }
    public class EnterNewFlexiEvent : PubSubEvent<string> { }
    public class SetRoundEvent : PubSubEvent { }
    public class ChangeSellingButtonEvent : PubSubEvent<string> { }
    public class GotoRegisterRoundEvent : PubSubEvent { }
    /// <summary>
    /// The string replaces the shell's mandant label as it is.
    /// </summary>
    public class SetMandantLabelEvent : PubSubEvent<string> { }
    /// <summary>
    /// SingleMandantBookViewModel publishes a new Mandate here with IsActive true and Title equal
    /// to Name.
    /// </summary>
    public class MandateChanged : PubSubEvent<Mandate> { }
    public class CloseNewCardDialogEvent : PubSubEvent { }
    public class BookingEvent : PubSubEvent<string> { }
    public class CloseMessageControlEvent : PubSubEvent { }
    public class ChangeColorEvent : PubSubEvent<SolidColorBrush> { }
    public class ChangeColorBarcodeEvent : PubSubEvent<SolidColorBrush> { }

    /// <summary>
    /// A message for the message control. Timeout is in milliseconds (0 keeps it until OK);
    /// CardNumber and Acceptance, when both given, show the card's records.
    /// </summary>
    public class DialogMessageParameter
    {
        /// <summary>
        /// Only the message is required. The defaults give a visible message with Timeout 0,
        /// ReOpenView true, no card, no MessageBox and LabelHeight 0.
        /// </summary>
        public DialogMessageParameter(string message, int timeout = 0, Visibility visibility = Visibility.Visible, bool reOpenView = true,
            int? cardNumber = null, int? acceptance = null, bool showInMessageBox = false, int labelHeight = 0)
        {
            Message = message;
            Timeout = timeout;
            Visibility = visibility;
            ReOpenView = reOpenView;
            CardNumber = cardNumber;
            Acceptance = acceptance;
            ShowInMessageBox = showInMessageBox;
            LabelHeight = labelHeight;
        }

        /// <summary>
        /// All properties are get-only, so a parameter cannot change after it is published.
        /// </summary>
        public string Message { get; }
        public int Timeout { get; }
        public Visibility Visibility { get; }
        public bool ReOpenView { get; }
        public int? CardNumber { get; }
        public int? Acceptance { get; }
        public bool ShowInMessageBox { get; }
        public int LabelHeight { get; }
    }

    /// <summary>
    /// The product a selling button stands for.
    /// </summary>
    public class MetaTag
    {
        /// <summary>
        /// Acceptance is an int here, while Mandate and CardMetaData keep it as a string.
        /// </summary>
        public int Acceptance { get; set; }
        public decimal RoundPrice { get; set; }
        public int MaxRounds { get; set; }
        public decimal SellPrice { get; set; }
    }
}
