using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

using EllaRel.WatchListLibrary;
using System.Windows.Forms;

namespace EllaRel.DataAccess
{
    /// <summary>
    /// Method prototype for API Connection state changes, in response to 
    /// API_Connect() and API_Disconnect() calls
    /// </summary>
    /// <param name="state">Whether or not the API is currently connected : 
    /// true if the API is successfully connected, false if disconnected</param>
    /// <param name="message">API Message</param>
    [Obsolete("ApiConnected isn't used very often... we are considering removing this")]
    public delegate void ApiConnected(bool state, string message);

    /// <summary>
    /// Method prototype for API Error notification events
    /// </summary>
    /// <param name="message">The error message</param>
    [Obsolete("ApiError isn't used very often - use OperationalResult for each call instead")]
    public delegate void ApiError(string message);


}

namespace EllaRel.DataAccess
{
    /// <summary>
    /// Checkbox groups OR their checked filters; radio groups keep exactly one filter checked.
    /// </summary>
    public enum FilterGroupType : int
    { 
        CheckBox = 0, 
        RadioButton = 1
    }

    /// <summary>
    /// How watch lists are combined: union or intersection.
    /// </summary>
    internal enum WatchListCombineType : int
    {
        Union = 0,
        Intersection = 1
    }

    /// <summary>
    /// List Types
    /// </summary>
    public enum WatchListType : int
    {
        Dynamic = 0,
        Static = 1,
        /// <summary>
        /// A Set is essentially the same as a Static Watchlist, but does NOT contain detail data.
        /// </summary>
        Set = 2,
        Defaults = 3
    }
    /// <summary>
    /// ICode Types
    /// </summary>
    public enum ICodeType : int
    {
        /// <summary>
        /// Global Industry Classification System
        /// </summary>
        GICS = 0,
        /// <summary>
        /// Industry Classification Benchmark
        /// </summary>
        ICB = 1,
        Unknown = 2,
    };

}
