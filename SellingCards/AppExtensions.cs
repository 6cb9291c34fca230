/*
 * Maps a mandant to its app reference through a table loaded once from the data service and
 * cached.
 */
using System.Collections.Generic;
using SystemCard.Base.Interfaces;

namespace SellingCards;

public static class AppExtensions
{
    private static Dictionary<string, string> appRefs;
    
    public static string GetAppReference(this string mandant, IDataService dataService)
    {
        appRefs ??= dataService.GetAppRefs();
        // A mandant missing from the table throws KeyNotFoundException.
        return appRefs[mandant];
    }
    
}
