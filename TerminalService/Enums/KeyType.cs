namespace TerminalService.Enums
{
    /// <summary>
    /// MIFARE key of the GENERAL AUTHENTICATE data block (PC/SC part 3).
    /// </summary>
    public enum KeyType : byte
    {
        KeyA = 0x60,
        KeyB = 0x61
    }
}
