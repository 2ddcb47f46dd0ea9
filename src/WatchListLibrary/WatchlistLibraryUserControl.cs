using System.Windows.Forms;

namespace EllaRel.WatchListLibrary
{
	/// <summary>The watchlist library screen: lists the watchlists and opens the dialogs that make, edit and delete them.</summary>
	public class WatchlistLibraryUserControl : UserControl
	{
		/// <summary>A combined watchlist and one watchlist it includes.</summary>
		public class CombinedWLContainingWL
		{
			public CombinedWLContainingWL(string combineWLName, string wlName)
			{
				CombineWLName = combineWLName;
				WLName = wlName;
			}

			public string CombineWLName { get; }
			public string WLName { get; }
		}
	}
}
