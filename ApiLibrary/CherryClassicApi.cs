/*
 * Declares the scardsyn.dll entry points for read, write, PIN and protection calls on a connected
 * card, and inherits the WINSCARD.DLL declarations so that one type exposes both sets. Every call
 * takes the hCard that SCardConnect returns, so a connection has to exist first. Buffers are
 * passed as ref byte, which gives the native side the address of that byte. Callers therefore pass
 * the first element of an array that holds at least as many bytes as the length argument beside
 * it.
 */
using System.Runtime.InteropServices;
namespace ApiLibrary;

/// <summary>
/// Derives from WinApi only so that its static declarations can be reached through this type, and
/// adds no instance state.
/// </summary>
public class CherryClassicApi : WinApi
{
    /// <summary>
    /// The 2WBP and 3WBP groups declare the same operations, except that the 3WBP write adds a
    /// protect flag and only the 3WBP group has a PIN change.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPCompareAndProtect", CharSet = CharSet.Auto)]
    public static extern uint SCard2WBPCompareAndProtect(IntPtr hCard, ref byte bData, int ulAddress);

    [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPPresentPIN", CharSet = CharSet.Auto)]
    public static extern uint SCard2WBPPresentPIN(IntPtr hCard, int ulPinLen, ref byte pbPin);

    [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPReadData", CharSet = CharSet.Auto)]
    public static extern uint SCard2WBPReadData(IntPtr hCard, int ulBytesToRead, ref byte bData, int ulAddress);

    [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPReadProtectionMemory", CharSet = CharSet.Auto)]
    public static extern uint SCard2WBPReadProtectionMemory(IntPtr hCard, int ulDataLen, ref byte bData);

    [DllImport("scardsyn.dll", EntryPoint = "SCard2WBPWriteData", CharSet = CharSet.Auto)]
    public static extern uint SCard2WBPWriteData(IntPtr hCard, int ulDataLen, ref byte bData, int ulAddress);

    /// <summary>
    /// pCardParameters is passed by reference and lType is passed as an int, and the I2C calls
    /// return int rather than uint.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCardI2CInit", CharSet = CharSet.Auto)]
    public static extern int SCardI2CInit(IntPtr hCard, ref int pCardParameters, int lType);

    /// <summary>
    /// The buffer size and the byte count are separate arguments here, so the buffer may be larger
    /// than the number of bytes transferred.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCardI2CReadData", CharSet = CharSet.Auto)]
    public static extern int SCardI2CReadData(IntPtr hCard, ref byte pbReadBuffer, int ulReadBufferSize, int ulAddress, int ulBytesToRead);

    [DllImport("scardsyn.dll", EntryPoint = "SCardI2CWriteData", CharSet = CharSet.Auto)]
    public static extern int SCardI2CWriteData(IntPtr hCard, ref byte pbWriteBuffer, int ulWriteBufferSize, int ulAddress, int ulBytesToWrite);

    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPCompareAndProtect", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPCompareAndProtect(IntPtr hCard, ref byte bData, int ulAddress);

    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPPresentPIN", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPPresentPIN(IntPtr hCard, int ulPinLen, ref byte pbPIN);

    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPReadData", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPReadData(IntPtr hCard, int ulBytesToRead, ref byte bData, int ulAddress);

    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPReadProtectionMemory", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPReadProtectionMemory(IntPtr hCard, int ulDataLen, ref byte bData);

    /// <summary>
    /// By default a bool is marshalled as a four-byte Win32 BOOL, so protect reaches the native
    /// side as 0 or 1.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPWriteData", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPWriteData(IntPtr hCard, int ulDataLen, ref byte bData, int ulAddress, bool protect);

    /// <summary>
    /// The old PIN and the new PIN each arrive as a length plus the first byte of their own buffer.
    /// </summary>
    [DllImport("scardsyn.dll", EntryPoint = "SCard3WBPChangePIN", CharSet = CharSet.Auto)]
    public static extern uint SCard3WBPChangePIN(IntPtr hCard, int ulOldPinLen, ref byte bDataOldPin, int ulNewPinLen, ref byte bDataNewPin);
}
