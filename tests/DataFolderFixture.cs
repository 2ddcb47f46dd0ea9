using System;
using System.IO;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	/// <summary>Every test that touches Api is in this collection: Api reads the registry once per process.</summary>
	[CollectionDefinition("data")]
	public class DataCollection : ICollectionFixture<DataFolderFixture>
	{
	}

	/// <summary>Writes the updater stand-in's sample into a fresh temporary folder and points the registry at it, before Api is first touched.</summary>
	public class DataFolderFixture : IDisposable
	{
		public string Folder { get; } = Path.Combine(Path.GetTempPath(), "ellarel-data-" + Guid.NewGuid().ToString("N"));

		public DataFolderFixture()
		{
			Updater.Program.Write(Folder, Path.Combine(Folder, "install"));
			if (!Api.DatabasesOpenedOK)
				throw new InvalidOperationException("Api did not open the sample data folder " + Folder + " (Api was touched before the fixture ran?)");
		}

		public void Dispose()
		{
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
