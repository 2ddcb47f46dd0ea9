using System;
using System.Drawing;
using System.Windows.Forms;
using EllaRel.DataAccess;
using EllaRel.WatchListLibrary;

namespace Example
{
	/// <summary>
	/// The host's part: a main window with the watchlist library screen, and the selector panel,
	/// whose chosen security is shown in the status line.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			var main = new Form { Text = "Watchlists", Size = new Size(1240, 820), StartPosition = FormStartPosition.CenterScreen };
			var status = new Label { Dock = DockStyle.Bottom, Height = 24, Text = Api.DatabasesOpenedOK ? "Pick a security in the selector." : "No data folder: run the updater stand-in first." };
			// Sized before the splitter is placed: the library keeps its width, the selector gets the rest.
			var split = new SplitContainer { Size = main.ClientSize, FixedPanel = FixedPanel.Panel1, SplitterDistance = 380 };
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(new WatchlistLibraryUserControl { Dock = DockStyle.Fill });
			if (Api.DatabasesOpenedOK)
			{
				var selector = new FormWLSelector { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
				selector.OnSelectAsset += (ref Security s) => status.Text = "Selected: " + s.Symbol + " " + s.Name;
				split.Panel2.Controls.Add(selector);
				selector.Show();
			}
			main.Controls.Add(split);
			main.Controls.Add(status);
			Application.Run(main);
		}
	}
}
