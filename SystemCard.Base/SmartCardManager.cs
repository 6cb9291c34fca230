using System.Text;
using ApiLibrary;

namespace SystemCard.Base.Classes
{
    /// <summary>
    /// The PC/SC readers of this computer.
    /// </summary>
    public class SmartCardManager
    {
        private const uint ScopeUser = 0;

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
    }
}
