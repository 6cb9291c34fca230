/*
 * Declares the WINSCARD.DLL functions for the usual smart card sequence: establish a context, list
 * readers, connect to get a card handle, transmit, disconnect and release the context. The class
 * is abstract and holds only static externs, so callers reach them through the class name or a
 * derived type such as CherryClassicApi. Each function returns a status code, where zero means
 * success.
 */
using System;
using System.Runtime.InteropServices;
namespace ApiLibrary;

public abstract class WinApi
{
    /// <summary>
    /// phCard is the handle that every scardsyn.dll call takes, and szReader is one name taken from
    /// the SCardListReaders multi-string.
    /// </summary>
    [DllImport("WINSCARD.DLL", EntryPoint = "SCardConnect", CharSet = CharSet.Auto)]
    public static extern uint SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

    [DllImport("WINSCARD.DLL", EntryPoint = "SCardDisconnect")]
    public static extern uint SCardDisconnect(IntPtr hCard, uint dwDisposition);

    [DllImport("WINSCARD.DLL", EntryPoint = "SCardEstablishContext")]
    public static extern uint SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

    /// <summary>
    /// With CharSet.Auto on Windows the W entry point is bound, so pcchReaders counts UTF-16
    /// characters and the byte array needs twice that many bytes. For example, a count of 10 needs
    /// 20 bytes.
    /// </summary>
    [DllImport("WINSCARD.DLL", EntryPoint = "SCardListReaders", CharSet = CharSet.Auto)]
    public static extern uint SCardListReaders(IntPtr hContext, string? mszGroups, byte[]? pmszReaders, ref uint pcchReaders);

    [DllImport("WINSCARD.DLL", EntryPoint = "SCardReconnect")]
    public static extern uint SCardReconnect(IntPtr hCard, int dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out uint pdwActiveProtocol);

    /// <summary>
    /// pioSendPci points to the SCARD_IO_REQUEST of the active protocol; pioRecvPci may be zero.
    /// </summary>
    [DllImport("WINSCARD.DLL", EntryPoint = "SCardTransmit")]
    public static extern uint SCardTransmit(IntPtr hCard, IntPtr pioSendPci, byte[] pbSendBuffer, int cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);

    /// <summary>
    /// Ends the sequence that SCardEstablishContext begins, and takes the phContext handle that
    /// call produced.
    /// </summary>
    [DllImport("WINSCARD.DLL", EntryPoint = "SCardReleaseContext")]
    public static extern uint SCardReleaseContext(IntPtr hContext);
}
