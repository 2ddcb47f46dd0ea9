using System;
using System.Reflection;
using System.Windows.Forms;

namespace EllaRel.WatchListLibrary
{
	/// <summary>The tab control of the filter panel.</summary>
	public class TabControlEx : TabControl
	{
		public TabControlEx()
		{
			DoubleBuffered = true;
		}

		/// <summary>Mono's TabControl reads SelectedTab on Enter, which throws while the selected index is past its pages (none, or some being removed).</summary>
		protected override void OnEnter(EventArgs e)
		{
			if (SelectedIndex < TabCount)
				base.OnEnter(e);
		}

		/// <summary>Mono mends the selected index only after the focus has left a removed page; an Enter handler that pumps messages then (the editor's search boxes do) would paint this control past its pages, which throws: that paint waits for the next.</summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg != 0x000F || SelectedIndex < TabCount) // WM_PAINT
				base.WndProc(ref m);
		}
	}

	/// <summary>Windows keeps a form at least its MinimumSize when code sets its size (Init sets a saved size, 0x0 at first); Mono does not.</summary>
	internal partial class FormWLMaker
	{
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, Math.Max(width, MinimumSize.Width), Math.Max(height, MinimumSize.Height), specified);
		}
	}

	public static class ControlExtensions
	{
		/// <summary>Turns the protected DoubleBuffered property of any control on or off.</summary>
		public static void DoubleBuffered(this Control control, bool enabled)
		{
			typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, enabled, null);
		}
	}

	/// <summary>A default watchlist of the bundles and whether the user keeps it; saved in useralvolixwatchlist.set.</summary>
	[Serializable]
	public class EnabledAlvolixWatchlists
	{
		public EnabledAlvolixWatchlists(string wlName, bool enabled)
		{
			WLName = wlName;
			Enabled = enabled;
		}

		public string WLName { get; }
		public bool Enabled { get; set; }
	}
}
