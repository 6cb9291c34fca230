/*
 * Lists the navigation destinations as one enum, with a final None member.
 */
namespace Start.Enumerations
{
    /// <summary>
    /// Members take implicit values from 0 upward, so reordering them changes their numbers.
    /// </summary>
    public enum NavigationViews
    {
        Register,
        Selling,
        Mandanten,
        Platzbelegung,
        Setting,
        Statistic,
        Clearing,
        LocalHelp,
        OnlineHelp,
        Beenden,
        /// <summary>
        /// Implicit numbering makes None equal to 10.
        /// </summary>
        None
    }
}
