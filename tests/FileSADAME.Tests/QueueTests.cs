using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace FileSADAME.Tests
{
	// Each job runs as MainWindow's worker runs it: the settings that it reads are set, then
	// Execute. The code joins folder and name with a backslash, so the expected paths do too.
	public class QueueTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own random folder, and
		/// Dispose removes all of it.
		/// </summary>
		protected String root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		protected String folder;

		/// <summary>
		/// This runs once, before any code of the test assembly, so Shift_JIS is there for every
		/// test.
		/// </summary>
		[ModuleInitializer]
		internal static void RegisterCodePages()
		{
			// Shift_JIS, which .NET Framework has built in.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public QueueTests()
		{
			folder = Path.Combine(root, "in");
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void CompressMakesZipOfEachSubfolderLessIgnoredFiles()
		{
			foreach (String f in new[] { "a/x.txt", "a/Thumbs.db", "a/ab.log", "a/abc.log", "c/y.txt" }) {
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, f)));
				File.WriteAllText(Path.Combine(folder, f), f);
			}
			// The config is static, so each test sets all it needs. "a?.log" matches one character
			// after "a": ab.log is left out and abc.log is kept, as the assert on a.zip expects.
			FileSADAME.FiSADAConfig.Config = new FileSADAME.FiSADAConfig { CmpDelete = false, CmpNotCompressFile = "Thumbs.db\r\na?.log" };

			// A null status means the job recorded no error.
			Assert.Null(run(new ZipQueue(new[] { folder }, CommandInfo.ActionType.Compress)));
			Assert.Equal(new[] { "abc.log", "x.txt" }, entries(folder + @"\a.zip"));
			Assert.Equal(new[] { "y.txt" }, entries(folder + @"\c.zip"));
		}

		[Fact]
		public void ExtractUnpacksZipsAndRarsIntoFoldersNamedAfterThem()
		{
			zip("pack.zip", null, "pack/a.txt", "Thumbs.db");
			zip("mixed.zip", null, "d/b.txt", "c.txt");
			foreach (String rar in new[] { "one.rar", "two.part1.rar", "two.part2.rar" }) {
				copyRar(rar);
			}
			FileSADAME.FiSADAConfig.Config = extractConfig("");

			Assert.Null(run(new FileQueue(new[] { folder }, CommandInfo.ActionType.Extract)));
			// pack.zip holds Thumbs.db, which is not extracted, and the folder pack. With
			// ExtOptimize that lone folder is pulled up, so the file lands in pack\a.txt, not
			// pack\pack\a.txt.
			Assert.Equal("pack/a.txt", File.ReadAllText(Path.Combine(folder + @"\pack", "a.txt")));
			// A folder beside a file is not pulled up.
			Assert.True(File.Exists(Path.Combine(folder + @"\mixed", "d", "b.txt")));
			Assert.Equal("hello rar\n", File.ReadAllText(Path.Combine(folder + @"\one", "hello.txt")));
			Assert.False(File.Exists(Path.Combine(folder + @"\one", "Thumbs.db")));
			Assert.Equal("0123456789abcdefghij", File.ReadAllText(Path.Combine(folder + @"\two.part1", "big.txt")));
			// two.part2.rar is read as a volume of two.part1.rar, so it gets no folder of its own.
			Assert.False(Directory.Exists(folder + @"\two.part2"));
		}

		[Fact]
		public void ExtractWithWrongZipPasswordRecordsErrorAndWritesNothing()
		{
			zip("lock.zip", "himitsu", "a.txt");
			FileSADAME.FiSADAConfig.Config = extractConfig("wrong");

			Assert.NotNull(run(new FileQueue(new[] { folder }, CommandInfo.ActionType.Extract)));
			Assert.False(File.Exists(Path.Combine(folder + @"\lock", "a.txt")));

			// ExtDelete is false, so lock.zip is still there for the second run with the right
			// password.
			FileSADAME.FiSADAConfig.Config.PwZip = "himitsu";
			Assert.Null(run(new FileQueue(new[] { folder }, CommandInfo.ActionType.Extract)));
			Assert.Equal("a.txt", File.ReadAllText(Path.Combine(folder + @"\lock", "a.txt")));
		}

		[Fact]
		public void ExtractOfRarSetWithMissingPartRecordsError()
		{
			copyRar("two.part1.rar");
			FileSADAME.FiSADAConfig.Config = extractConfig("");

			Assert.NotNull(run(new FileQueue(new[] { folder }, CommandInfo.ActionType.Extract)));
			Assert.False(File.Exists(Path.Combine(folder + @"\two.part1", "big.txt")));
		}

		static QueueStatus run(FileQueue q)
		{
			// BackgroundWorker.ReportProgress throws unless WorkerReportsProgress is true, and
			// Execute reports progress.
			return q.Execute(new BackgroundWorker { WorkerReportsProgress = true });
		}

		static FileSADAME.FiSADAConfig extractConfig(String pwZip)
		{
			return new FileSADAME.FiSADAConfig { ExtDelete = false, ExtOptimize = true, ExtNotExtractFile = "Thumbs.db", PwZip = pwZip };
		}

		static String[] entries(String zipPath)
		{
			using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(zipPath)) {
				return z.EntryFileNames.OrderBy(n => n).ToArray();
			}
		}

		// Each entry holds its own name as text.
		void zip(String name, String password, params String[] names)
		{
			using (Ionic.Zip.ZipFile z = new Ionic.Zip.ZipFile()) {
				z.Password = password;
				foreach (String n in names) {
					z.AddEntry(n, n);
				}
				z.Save(Path.Combine(folder, name));
			}
		}

		void copyRar(String name)
		{
			// The RAR fixtures are copied from the data folder beside the test assembly, because
			// the tests build only ZIP files themselves.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "data", name), Path.Combine(folder, name));
		}
	}
}
