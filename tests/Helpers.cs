using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	/// <summary>What the watchlist and screen tests share.</summary>
	static class Helpers
	{
		public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

		/// <summary>Clicks the dialog's (or message box's) button with the text, less its &amp;.</summary>
		public static void Press(Form f, string text) => f.Controls.Cast<Control>().OfType<Button>().Single(b => b.Text.Replace("&", "") == text).PerformClick();

		public static Watchlist Get(string name)
		{
			var (rc, wl) = Api.GetWatchlist(name);
			Assert.Equal(OperationResult.Success, rc);
			return wl;
		}

		public static string[] Symbols(Watchlist wl)
		{
			Assert.Equal(OperationResult.Success, wl.GetSecurityList(out var items));
			return items.Select(s => s.Symbol).OrderBy(s => s, StringComparer.Ordinal).ToArray();
		}

		/// <summary>Deletes the watchlist files (names with extension) and their text exports.</summary>
		public static void DeleteWatchlists(params string[] files)
		{
			foreach (string file in files)
			{
				File.Delete(Path.Combine(Api.WatchlistPath, file));
				string txt = Path.Combine(Api.WatchlistPath, "txt", Path.GetFileNameWithoutExtension(file) + ".txt");
				if (File.Exists(txt))
				{
					File.SetAttributes(txt, FileAttributes.Normal);
					File.Delete(txt);
				}
			}
		}

		/// <summary>Runs open and answers each dialog that comes up in turn (a form not shown before) with the next step.</summary>
		public static void Answering(Action open, params Action<Form>[] steps)
		{
			var before = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
			Form last = null;
			Exception failed = null;
			int next = 0, ticks = 0;
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
					bool dialog = top != null && !before.Contains(top);
					// A dialog no step answers would block the test: close it after 20 s.
					if (++ticks > 200 && dialog)
					{
						failed = failed ?? new TimeoutException("Unanswered dialog " + top.Text);
						top.Close();
					}
					if (next < steps.Length && dialog && top != last)
					{
						last = top;
						var step = steps[next++];
						top.BeginInvoke((Action)(() =>
						{
							try
							{
								step(top);
							}
							catch (Exception x)
							{
								failed = failed ?? x;
								top.Close();
							}
						}));
					}
				};
				timer.Start();
				open();
			}
			if (failed != null)
				throw failed;
			Assert.Equal(steps.Length, next);
		}
	}
}
