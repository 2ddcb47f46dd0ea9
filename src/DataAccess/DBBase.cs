using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Nis.Tools;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// One database of the data folder: core_&lt;db&gt;.ngdb (GetCoreCon) and its cobra files.
	/// </summary>
	internal partial class DBBase
	{
		/// <summary>Bytes per record of the cobra data files: price bars and dilutions.</summary>
		internal const int PriceRecordSize = 68, DilutionRecordSize = 20;

		private readonly string folder;
		private readonly Database db;

		/// <summary>
		/// Opens core_&lt;db&gt;.ngdb in ngdbPath. databaseIsValid tells whether its asset table
		/// can be read; DBLoaded is Cobra when the price and dilution files are whole records.
		/// </summary>
		internal DBBase(string ngdbPath, Database db)
		{
			folder = ngdbPath;
			this.db = db;
			// No limit unless the registry value dbfd gives this database a first date.
			minStartDate = new DateTime(1900, 1, 1);
			string core = Path.Combine(ngdbPath, "core_" + db + ".ngdb");
			if (!File.Exists(core))
				return;
			GetCoreCon = new SQLiteConnection("Data Source=" + core + ";version=3");
			try
			{
				GetCoreCon.Open();
				Rows("SELECT 1 FROM asset LIMIT 1");
				databaseIsValid = true;
			}
			catch (Exception ex)
			{
				Api.AppendToAPILog("Could not open " + core + ": " + ex.Message, false);
				return;
			}
			if (CobraFilesValid("price", PriceRecordSize) && CobraFilesValid("dilutions", DilutionRecordSize) && File.Exists(CobraFile("databaseinfo")))
				DBLoaded = TypeOfPriceDatabase.Cobra;
		}

		internal bool databaseIsValid { get; private set; }
		internal DateTime minStartDate { get; set; }
		internal TypeOfPriceDatabase DBLoaded { get; private set; }
		internal DateTime NextEdition { get; set; }
		internal SQLiteConnection GetCoreCon { get; private set; }

		internal void Close()
		{
			GetCoreCon?.Close();
			GetCoreCon?.Dispose();
		}

		private string CobraFile(string kind) => Path.Combine(folder, db + "." + kind + ".cobra");

		private bool CobraFilesValid(string kind, int recordSize)
		{
			var index = new FileInfo(CobraFile(kind + ".index"));
			var data = new FileInfo(CobraFile(kind + ".data"));
			return index.Exists && data.Exists && File.Exists(CobraFile(kind + ".bloxindex")) && index.Length % 12 == 0 && data.Length % recordSize == 0;
		}

		/// <summary>
		/// Where the records of one asset lie in &lt;db&gt;.&lt;kind&gt;.data.cobra (kind "price" or
		/// "dilutions"), found by binary search in the index file {int32 assetId, int32 first record,
		/// int32 count}, ascending assetId; count is 0 when the asset has none.
		/// </summary>
		internal void CobraRange(string kind, int assetId, out int first, out int count)
		{
			first = count = 0;
			using (var index = new BinaryReader(new FileStream(CobraFile(kind + ".index"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				long lo = 0, hi = index.BaseStream.Length / 12 - 1;
				while (lo <= hi)
				{
					long mid = (lo + hi) / 2;
					index.BaseStream.Position = mid * 12;
					int id = index.ReadInt32();
					if (id < assetId)
						lo = mid + 1;
					else if (id > assetId)
						hi = mid - 1;
					else
					{
						first = index.ReadInt32();
						count = index.ReadInt32();
						break;
					}
				}
			}
		}

		/// <summary>
		/// The asset's records of &lt;db&gt;.&lt;kind&gt;.data.cobra (recordSize PriceRecordSize or
		/// DilutionRecordSize); count is 0 and the reader empty when it has none.
		/// </summary>
		internal BinaryReader ReadCobra(string kind, int assetId, int recordSize, out int count)
		{
			CobraRange(kind, assetId, out int first, out count);
			var buffer = new byte[count * recordSize];
			if (count > 0)
			{
				using (var data = new FileStream(CobraFile(kind + ".data"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					data.Position = (long)first * recordSize;
					if (data.Read(buffer, 0, buffer.Length) != buffer.Length)
						throw new EndOfStreamException(CobraFile(kind + ".data"));
				}
			}
			return new BinaryReader(new MemoryStream(buffer));
		}

		/// <summary>The dates (each record's first int32) of the given records of &lt;db&gt;.price.data.cobra.</summary>
		private DateTime[] PriceDates(params long[] records)
		{
			using (var data = new BinaryReader(new FileStream(CobraFile("price.data"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return Array.ConvertAll(records, r =>
				{
					data.BaseStream.Position = r * PriceRecordSize;
					return CobraDate(data.ReadInt32());
				});
		}

		/// <summary>A cobra date (int32 yyyyMMdd).</summary>
		internal static DateTime CobraDate(int yyyymmdd) => new DateTime(yyyymmdd / 10000, yyyymmdd / 100 % 100, yyyymmdd % 100);

		private const string AssetColumns = "SELECT assetid,symbol,name,statuscode,shortname,issuerid,pcode FROM asset ";

		/// <summary>A command on core_&lt;db&gt;.ngdb, the values bound to its ? parameters in order.</summary>
		private SQLiteCommand Command(string sql, object[] values)
		{
			var cmd = new SQLiteCommand(sql, GetCoreCon);
			foreach (var v in values)
				cmd.Parameters.Add(new SQLiteParameter { Value = v });
			return cmd;
		}

		/// <summary>The rows of a query on core_&lt;db&gt;.ngdb (Command), read whole; NULL is DBNull.</summary>
		private List<object[]> Rows(string sql, params object[] values)
		{
			var rows = new List<object[]>();
			using (var cmd = Command(sql, values))
			using (var r = cmd.ExecuteReader())
			{
				while (r.Read())
				{
					var row = new object[r.FieldCount];
					r.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		private List<T> ReadAssets<T>(string where, params object[] values) where T : AssetInfo, new()
		{
			var assets = new List<T>();
			using (var cmd = Command(AssetColumns + where, values))
			{
				NGTable table = new NGTable(cmd);
				while (!table.EOF)
				{
					var asset = new T { AssetId = table.FieldAsInt64(0), Symbol = table.FieldAsString(1), Name = table.FieldAsString(2), StatusCode = table.FieldAsInteger(3) };
					if (asset is AssetInfoAdv adv)
					{
						adv.ShortName = table.FieldAsString(4);
						adv.IssuerId = table.FieldAsInteger(5);
						adv.PCode = table.FieldAsInt64(6);
					}
					assets.Add(asset);
					table.Next();
				}
				table.Close();
			}
			return assets;
		}

		internal List<AssetInfo> GetAssetList() => ReadAssets<AssetInfo>("ORDER BY assetid");

		internal List<AssetInfoAdv> GetAdvancedAssetList() => ReadAssets<AssetInfoAdv>("ORDER BY assetid");

		internal AssetInfo GetAssetInfo(int assetId) => ReadAssets<AssetInfo>("WHERE assetid=?", assetId).FirstOrDefault();

		internal AssetInfo GetAssetInfo(string symbol) => ReadAssets<AssetInfo>("WHERE symbol=?", symbol).FirstOrDefault();

		/// <summary>
		/// Adds the asset's short name, issuer, product bits, asset types and the extent of the
		/// bars GetData returns; info keeps the defaults when the asset is not in this database.
		/// </summary>
		internal void PopulateAssetInfoEx(ref AssetInfoEx info)
		{
			int assetId = (int)info.Basic.AssetId;
			var adv = ReadAssets<AssetInfoAdv>("WHERE assetid=?", assetId).FirstOrDefault();
			if (adv == null)
				return;
			info.ShortName = adv.ShortName;
			info.IssuerId = adv.IssuerId;
			info.PCode = adv.PCode;
			info.AssetTypes = GetAssetTypeCollection(assetId);
			GetFirstdateLastdateReccount(assetId, out DateTime firstDate, out DateTime lastDate, out int count, PaddingType.None, AdjustmentType.NoAdjustment);
			(info.FirstDate, info.LastDate, info.RecordCount) = (firstDate, lastDate, count);
		}

		internal AssetTypeCollection GetAssetTypeCollection(int assetId)
		{
			var row = Rows("SELECT basetype,subtype1,subtype2,subtype3 FROM asset WHERE assetid=?", assetId).FirstOrDefault();
			return row == null ? null : new AssetTypeCollection { BaseType = Convert.ToInt32(row[0]), Subtype1 = Convert.ToInt32(row[1]), Subtype2 = Convert.ToInt32(row[2]), Subtype3 = Convert.ToInt32(row[3]) };
		}
	}
}
