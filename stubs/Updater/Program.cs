// Stand-in for the separate updater program: it writes the data folder the library reads (SQLite
// .ngdb files from the library's schema, the cobra price/dilution files, codemap.cobra) from its own
// small sample (Sample*.cs), then the registry values under HKCU\Software\Ndu\alvolix.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace Updater
{
	public static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: mono Updater.exe <dataFolder> [<installFolder>]");
				return 2;
			}
			Write(args[0], args.Length > 1 ? args[1] : Path.Combine(args[0], "install"));
			Console.WriteLine("Wrote the sample data folder " + Path.GetFullPath(args[0]) + " and the registry values.");
			return 0;
		}

		/// <summary>Writes the sample into dataFolder (created if missing) and points the registry at it.</summary>
		public static void Write(string dataFolder, string installFolder)
		{
			new Sample(Path.GetFullPath(dataFolder), Path.GetFullPath(installFolder)).Write();
		}
	}

	public class Asset
	{
		public Database Db;
		public int Id, IssuerId, StatusCode, BaseType, Subtype1, Subtype2, Subtype3;
		public string Symbol, Name, ShortName;
		public long PCode;
	}

	public class Bar
	{
		public DateTime Date;
		public double Open, High, Low, Close, Volume, Aux1, Aux2, Aux3;
	}

	/// <summary>A capital event: Type as core.ngdb's dilutiontype (1, 2 dividends: Value cash per share; 10, 11 split, consolidation: Value new shares per old one).</summary>
	public class Dilution
	{
		public DateTime ExDate, PayDate;
		public int Type;
		public double Value;
	}

	/// <summary>
	/// The sample and its writer. Each area adds its data in its own Sample.&lt;area&gt;.cs by
	/// implementing one of the partial methods: adding to Assets, Bars, Dilutions, RegistryValues,
	/// or rows with Exec (Con(db) for core_&lt;db&gt;.ngdb, Core for core.ngdb). Extra tables go in the
	/// library's src/DataAccess/Schema/core_db.&lt;area&gt;.sql (or core.&lt;area&gt;.sql).
	/// </summary>
	public partial class Sample
	{
		public readonly string Folder, InstallFolder;
		public readonly List<Asset> Assets = new List<Asset>();
		public readonly Dictionary<int, List<Bar>> Bars = new Dictionary<int, List<Bar>>();
		public readonly Dictionary<int, List<Dilution>> Dilutions = new Dictionary<int, List<Dilution>>();
		/// <summary>Registry values: int gives a DWORD, string a string.</summary>
		public readonly Dictionary<string, object> RegistryValues = new Dictionary<string, object>();
		private readonly Dictionary<string, SQLiteConnection> cons = new Dictionary<string, SQLiteConnection>();

		public Sample(string folder, string installFolder)
		{
			Folder = folder;
			InstallFolder = installFolder;
		}

		partial void Prices();
		partial void Details();
		partial void Corporate();
		partial void NavTree();

		public void Write()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "Configuration", "Watchlists"));
			Directory.CreateDirectory(Path.Combine(InstallFolder, "bin"));
			Open("ndu_integrations.ngdb", "ndu_integrations");
			Base();
			Prices();
			Details();
			Corporate();
			NavTree();
			foreach (var a in Assets)
				Exec(Con(a.Db), "INSERT INTO asset (assetid,symbol,name,shortname,pcode,issuerid,statuscode,basetype,subtype1,subtype2,subtype3) VALUES (?,?,?,?,?,?,?,?,?,?,?)",
					a.Id, a.Symbol, a.Name, a.ShortName, a.PCode, a.IssuerId, a.StatusCode, a.BaseType, a.Subtype1, a.Subtype2, a.Subtype3);
			foreach (var con in cons.Values)
			{
				Exec(con, "COMMIT");
				con.Close();
			}
			foreach (Database db in cons.Keys.Where(k => k.StartsWith("core_")).Select(k => Enum.Parse(typeof(Database), k.Substring(5))))
			{
				var ids = Assets.Where(a => a.Db == db).Select(a => a.Id).OrderBy(id => id).ToList();
				WriteCobra(db + ".price", ids, Bars, 68, (w, b) =>
				{
					w.Write(Yyyymmdd(b.Date));
					foreach (double v in new[] { b.Open, b.High, b.Low, b.Close, b.Volume, b.Aux1, b.Aux2, b.Aux3 })
						w.Write(v);
				});
				WriteCobra(db + ".dilutions", ids, Dilutions, 20, (w, d) =>
				{
					w.Write(Yyyymmdd(d.ExDate));
					w.Write(d.Type);
					w.Write(d.Value);
					w.Write(d.PayDate == default(DateTime) ? 0 : Yyyymmdd(d.PayDate));
				});
				using (var w = new BinaryWriter(File.Create(Path.Combine(Folder, db + ".databaseinfo.cobra"))))
				{
					w.Write(db.ToString());
					w.Write(UpdateTime.ToBinary());
				}
			}
			WriteCodemap();
			using (var key = Registry.CurrentUser.CreateSubKey(EllaRel.DataAccess.NduApiGlobals.NduRegistryHive))
			{
				foreach (var v in RegistryValues)
					key.SetValue(v.Key, v.Value, v.Value is int ? RegistryValueKind.DWord : RegistryValueKind.String);
			}
		}

		/// <summary>core_&lt;db&gt;.ngdb, created from the schema on first use.</summary>
		public SQLiteConnection Con(Database db) => Open("core_" + db + ".ngdb", "core_db");

		/// <summary>core.ngdb, created from the schema on first use.</summary>
		public SQLiteConnection Core => Open("core.ngdb", "core");

		/// <summary>Runs sql with the values bound to its ? parameters in order.</summary>
		public static void Exec(SQLiteConnection con, string sql, params object[] values)
		{
			using (var cmd = new SQLiteCommand(sql, con))
			{
				foreach (var v in values)
					cmd.Parameters.Add(new SQLiteParameter { Value = v });
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>Opens (creating it with the schema resources schema.sql and schema.*.sql) a file of the folder, in one transaction.</summary>
		private SQLiteConnection Open(string file, string schema)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (cons.TryGetValue(name, out var con))
				return con;
			string path = Path.Combine(Folder, file);
			File.Delete(path);
			con = new SQLiteConnection("Data Source=" + path + ";version=3");
			con.Open();
			var lib = typeof(EllaRel.DataAccess.Api).Assembly;
			foreach (var res in lib.GetManifestResourceNames().Where(r => r == "Schema." + schema + ".sql" || r.StartsWith("Schema." + schema + ".") && r.EndsWith(".sql")).OrderBy(r => r.Length).ThenBy(r => r, StringComparer.Ordinal))
			{
				using (var reader = new StreamReader(lib.GetManifestResourceStream(res)))
					Exec(con, reader.ReadToEnd());
			}
			Exec(con, "BEGIN");
			cons[name] = con;
			return con;
		}

		public static int Yyyymmdd(DateTime d) => d.Year * 10000 + d.Month * 100 + d.Day;

		/// <summary>
		/// Writes &lt;stem&gt;.index.cobra {int32 assetId, int32 first record, int32 count} for the
		/// assets (ascending id) that have records, &lt;stem&gt;.data.cobra with each asset's records
		/// in date order, and an empty &lt;stem&gt;.bloxindex.cobra.
		/// </summary>
		private void WriteCobra<T>(string stem, List<int> ids, Dictionary<int, List<T>> records, int size, Action<BinaryWriter, T> write)
		{
			using (var index = new BinaryWriter(File.Create(Path.Combine(Folder, stem + ".index.cobra"))))
			using (var data = new BinaryWriter(File.Create(Path.Combine(Folder, stem + ".data.cobra"))))
			{
				int first = 0;
				foreach (int id in ids.Where(records.ContainsKey))
				{
					var assetRecords = records[id];
					index.Write(id);
					index.Write(first);
					index.Write(assetRecords.Count);
					foreach (var r in assetRecords)
					{
						long at = data.BaseStream.Position;
						write(data, r);
						if (data.BaseStream.Position - at != size)
							throw new InvalidOperationException(stem + ": record of " + (data.BaseStream.Position - at) + " bytes");
					}
					first += assetRecords.Count;
				}
			}
			File.Create(Path.Combine(Folder, stem + ".bloxindex.cobra")).Close();
		}

		/// <summary>
		/// codemap.cobra from Assets, by database name and asset id (the order of the core_&lt;db&gt;.ngdb
		/// files and their asset tables): uint32 header (0), then per asset: symbol, int32 assetId,
		/// int64 last update (yyyyMMdd of its last bar, 0 without bars), db name, name, short name;
		/// strings as uint16 length and ASCII characters.
		/// </summary>
		private void WriteCodemap()
		{
			using (var w = new BinaryWriter(File.Create(Path.Combine(Folder, "codemap.cobra")), Encoding.ASCII))
			{
				w.Write(0u);
				foreach (var a in Assets.OrderBy(a => a.Db.ToString(), StringComparer.Ordinal).ThenBy(a => a.Id))
				{
					WriteString(w, a.Symbol);
					w.Write(a.Id);
					w.Write(Bars.TryGetValue(a.Id, out var bars) && bars.Count > 0 ? (long)Yyyymmdd(bars[bars.Count - 1].Date) : 0L);
					WriteString(w, a.Db.ToString());
					WriteString(w, a.Name);
					WriteString(w, a.ShortName);
				}
			}
		}

		private static void WriteString(BinaryWriter w, string s)
		{
			w.Write((ushort)s.Length);
			w.Write(Encoding.ASCII.GetBytes(s));
		}

		/// <summary>
		/// Daily bars on weekdays from first to last: a random walk from start (seeded, so the same
		/// every run), prices rounded to tick; volume around the given mean (0: none).
		/// </summary>
		public static List<Bar> Walk(DateTime first, DateTime last, double start, uint seed, double tick = 0.01, double volume = 500000)
		{
			var bars = new List<Bar>();
			double close = start;
			Func<double> next = () =>
			{
				seed = seed * 1664525 + 1013904223;
				return seed / 4294967296.0;
			};
			Func<double, double> round = v => Math.Round(Math.Round(v / tick) * tick, 6);
			for (var d = first; d <= last; d = d.AddDays(1))
			{
				if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday)
					continue;
				double open = close * (1 + (next() - 0.5) * 0.01);
				close = Math.Max(tick, open * (1 + (next() - 0.5) * 0.03));
				var b = new Bar { Date = d, Open = round(open), Close = round(close) };
				b.High = round(Math.Max(b.Open, b.Close) * (1 + next() * 0.01));
				b.Low = round(Math.Min(b.Open, b.Close) * (1 - next() * 0.01));
				b.Volume = Math.Round(volume * (0.5 + next()));
				close = b.Close;
				bars.Add(b);
			}
			return bars;
		}
	}
}
