using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Alvolix.Utils
{
	public static class NgUtils
	{
		private static readonly object logLock = new object();

		/// <summary>
		/// Obfuscates or restores text: each printable character is xor-ed with a key that depends
		/// on its position, inside its block of 32 characters, so the result stays printable and
		/// applying it twice gives the text back. Used for the registry value dbfd and the u2 table.
		/// </summary>
		public static string EnDeCode(this string text)
		{
			if (text == null)
				return null;
			var chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] >= 0x20 && chars[i] <= 0x7F)
					chars[i] = (char)(chars[i] ^ ((i * 7 + 13) % 32));
			}
			return new string(chars);
		}

		/// <summary>
		/// Appends a line to a log file that several threads and processes share, creating its
		/// folder; while another writer holds the file it retries for a while, then gives up.
		/// </summary>
		public static void LogToFileWithLocking(string fileName, string line)
		{
			lock (logLock)
			{
				for (int attempt = 0; attempt < 50; attempt++)
				{
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(fileName));
						using (var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read))
						using (var writer = new StreamWriter(stream))
						{
							writer.WriteLine(line);
						}
						return;
					}
					catch (IOException)
					{
						Thread.Sleep(10);
					}
					catch (UnauthorizedAccessException)
					{
						return;
					}
				}
			}
		}

		public static byte[] CalcMd5Digest(string fileName)
		{
			using (var md5 = MD5.Create())
			using (var stream = File.OpenRead(fileName))
			{
				return md5.ComputeHash(stream);
			}
		}

		public static bool Md5Compare(byte[] a, byte[] b)
		{
			if (a == null || b == null || a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
	}

	public static class NgRegUtils
	{
		private static readonly object regLock = new object();

		/// <summary>
		/// The value item of root\section, or defVal when the key or the value is missing. One read at
		/// a time: Mono's registry, read from several threads at once, sometimes misses the key. The
		/// section's trailing separator is dropped: Mono keeps that name as another, cached key, apart
		/// from the one the screens write.
		/// </summary>
		public static object readRegValue(Microsoft.Win32.RegistryKey root, string section, string item, object defVal)
		{
			lock (regLock)
			using (var regkey = root.OpenSubKey(section.TrimEnd('\\')))
			{
				return regkey?.GetValue(item, defVal) ?? defVal;
			}
		}
	}
}
