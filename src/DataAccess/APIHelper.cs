using System;
using System.Collections.Generic;
using System.IO;
using Alvolix.Utils;
using Microsoft.Win32;

namespace EllaRel.DataAccess
{
	public static class NduApiGlobals
	{
		/// <summary>The HKCU sub-key the updater writes its values to.</summary>
		public static string NduRegistryHive { get; set; } = @"Software\Ndu\alvolix\";
	}

	public static class APIHelper
	{
		/// <summary>The product bits (registry value plastupdate); pcode &amp; LastUpdate selects what is shown.</summary>
		public static ulong LastUpdate { get; set; }

		public static void RefreshPlastupdate()
		{
			LastUpdate = (uint)Convert.ToInt32(NgRegUtils.readRegValue(Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "plastupdate", 0));
		}
	}

	/// <summary>One database's edition: the exchange update time its databaseinfo file holds.</summary>
	internal class Edition
	{
		public Database DB { get; set; }
		public DateTime ExchangeUpdateTime { get; set; }
	}

	/// <summary>
	/// The editions of the databases in the data folder, read from each &lt;db&gt;.databaseinfo.cobra
	/// (BinaryWriter: the database name, then the update time as DateTime.ToBinary).
	/// </summary>
	internal class EditionCollection : List<Edition>
	{
		public EditionCollection()
		{
			string folder = Api.DatabasePath;
			if (folder == "" || !Directory.Exists(folder))
				return;
			foreach (var file in Directory.GetFiles(folder, "*.databaseinfo.cobra"))
			{
				try
				{
					using (var reader = new BinaryReader(File.OpenRead(file)))
					{
						var db = (Database)Enum.Parse(typeof(Database), reader.ReadString());
						Add(new Edition { DB = db, ExchangeUpdateTime = DateTime.FromBinary(reader.ReadInt64()) });
					}
				}
				catch (Exception ex)
				{
					Api.AppendToAPILog("Could not read " + file + ": " + ex.Message, false);
				}
			}
		}
	}
}
