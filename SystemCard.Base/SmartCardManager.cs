using System.Text;
using ApiLibrary;
using Prism.Events;
using SystemCard.Base.Events;

namespace SystemCard.Base.Classes
{
    /// <summary>
    /// The PC/SC readers of this computer.
    /// </summary>
    public class SmartCardManager
    {
        private const uint ScopeUser = 0;
        private const uint ShareShared = 2;
        private const uint AnyProtocol = 0x10003;
        private Thread? _presencePoll;

        /// <summary>
        /// The names of the PC/SC readers; empty when there is no reader or no PC/SC service.
        /// </summary>
        public List<string> GetListReaders()
        {
            var readers = new List<string>();
            if (WinApi.SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out var context) != 0)
                return readers;
            try
            {
                uint length = 0;
                if (WinApi.SCardListReaders(context, null, null, ref length) != 0)
                    return readers;
                var buffer = new byte[length * 2];
                if (WinApi.SCardListReaders(context, null, buffer, ref length) != 0)
                    return readers;
                readers.AddRange(Encoding.Unicode.GetString(buffer).Split('\0', StringSplitOptions.RemoveEmptyEntries));
            }
            finally
            {
                WinApi.SCardReleaseContext(context);
            }
            return readers;
        }

        /// <summary>
        /// Watches the PC/SC readers twice a second: CardInsertedEvent when a card arrives on one,
        /// CardEjectedEvent when the last card leaves, both published on the thread that started
        /// the poll (the UI thread). Starts once; ends where PC/SC is missing.
        /// </summary>
        public void StartPresencePoll(IEventAggregator eventAggregator)
        {
            if (_presencePoll != null)
                return;
            var startContext = SynchronizationContext.Current ?? new SynchronizationContext();
            _presencePoll = new Thread(() =>
            {
                var present = false;
                try
                {
                    while (true)
                    {
                        if (IsCardPresent() != present)
                        {
                            present = !present;
                            if (present)
                                startContext.Post(_ => eventAggregator.GetEvent<CardInsertedEvent>().Publish(), null);
                            else
                                startContext.Post(_ => eventAggregator.GetEvent<CardEjectedEvent>().Publish(), null);
                        }
                        Thread.Sleep(500);
                    }
                }
                catch (DllNotFoundException)
                {
                }
            }) { IsBackground = true, Name = "Card presence" };
            _presencePoll.Start();
        }

        private bool IsCardPresent()
        {
            if (WinApi.SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out var context) != 0)
                return false;
            try
            {
                foreach (var reader in GetListReaders())
                {
                    if (WinApi.SCardConnect(context, reader, ShareShared, AnyProtocol, out var card, out _) != 0)
                        continue;
                    WinApi.SCardDisconnect(card, 0);
                    return true;
                }
                return false;
            }
            finally
            {
                WinApi.SCardReleaseContext(context);
            }
        }
    }
}
