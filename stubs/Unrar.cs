// Stand-in for the C# wrapper of RARLab's unrar.dll, which RarQueue was written against: that DLL
// is Windows-only and no package registry serves it. This class keeps the members that RarQueue
// calls and hands the reading of the archive on to the SharpCompress package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SharpCompress.Archives.Rar;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Readers;

namespace FileSADAME
{
	public delegate void ExtractionProgressHandler(object sender, ExtractionProgressEventArgs e);
	public delegate void NewVolumeHandler(object sender, NewVolumeEventArgs e);
	public delegate void MissingVolumeHandler(object sender, MissingVolumeEventArgs e);
	public delegate void PasswordRequiredHandler(object sender, PasswordRequiredEventArgs e);

	//展開の進捗
	public class ExtractionProgressEventArgs : EventArgs
	{
		public String FileName;
		public double PercentComplete;
		//falseで展開を中断
		public Boolean ContinueOperation = true;
	}
	//次の分割ファイルへ移った
	public class NewVolumeEventArgs : EventArgs
	{
		public String VolumeName;
	}
	//分割ファイルが見つからない
	public class MissingVolumeEventArgs : EventArgs
	{
		public String VolumeName;
	}
	//パスワードが必要
	public class PasswordRequiredEventArgs : EventArgs
	{
		public String Password;
	}

	//ヘッダから読んだファイル情報
	public class UnrarFileInfo
	{
		public String FileName;
	}

	public class Unrar
	{
		public enum OpenMode
		{
			Extract,
		}

		public event ExtractionProgressHandler ExtractionProgress;
		public event NewVolumeHandler NewVolume;
		public event MissingVolumeHandler MissingVolume;
		public event PasswordRequiredHandler PasswordRequired;

		public String DestinationPath { get; set; }
		public UnrarFileInfo CurrentFile { get; protected set; }

		protected String archivePath;
		protected RarArchive archive;
		protected List<RarArchiveEntry> entries;
		protected Int32 index;
		protected Boolean passwordAsked;

		/// <summary>
		/// The mode argument is ignored here, and every archive is opened for extraction.
		/// </summary>
		public void Open(String path, OpenMode mode)
		{
			archivePath = path;
			openArchive(new ReaderOptions());
			passwordAsked = false;
			index = -1;
		}

		//次のファイルのヘッダを読む
		public Boolean ReadHeader()
		{
			if (index < 0) {
				// The handlers are attached after Open, so the later volumes are told here.
				foreach (var v in archive.Volumes.Skip(1)) {
					if (NewVolume != null) {
						NewVolume(this, new NewVolumeEventArgs { VolumeName = v.FileName });
					}
				}
			}
			index++;
			if (index >= entries.Count) {
				CurrentFile = null;
				if (!archive.IsComplete) {
					missingVolume();
				}
				return false;
			}
			CurrentFile = new UnrarFileInfo { FileName = entries[index].Key };
			return true;
		}

		//現在のファイルをDestinationPathへ展開
		public void Extract()
		{
			RarArchiveEntry entry = entries[index];
			if (!entry.IsComplete) {
				missingVolume();
			}
			if (entry.IsEncrypted && !passwordAsked) {
				passwordAsked = true;
				PasswordRequiredEventArgs pe = new PasswordRequiredEventArgs();
				if (PasswordRequired != null) {
					PasswordRequired(this, pe);
				}
				archive.Dispose();
				openArchive(new ReaderOptions { Password = pe.Password });
				entry = entries[index];
			}
			String target = Path.Combine(DestinationPath, entry.Key.Replace('/', Path.DirectorySeparatorChar));
			if (entry.IsDirectory) {
				Directory.CreateDirectory(target);
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			ExtractionProgressEventArgs pg = new ExtractionProgressEventArgs { FileName = entry.Key };
			CRC32 crc = new CRC32();
			using (Stream src = entry.OpenEntryStream())
			using (FileStream dst = File.Create(target)) {
				byte[] buf = new byte[81920];
				long done = 0;
				int n;
				while ((n = src.Read(buf, 0, buf.Length)) > 0) {
					dst.Write(buf, 0, n);
					crc.SlurpBlock(buf, 0, n);
					done += n;
					pg.PercentComplete = entry.Size > 0 ? done * 100.0 / entry.Size : 100.0;
					if (ExtractionProgress != null) {
						ExtractionProgress(this, pg);
					}
					if (!pg.ContinueOperation) {
						throw new OperationCanceledException(entry.Key);
					}
				}
			}
			// A wrong password gives data of another checksum.
			if ((UInt32)crc.Crc32Result != (UInt32)entry.Crc) {
				throw new InvalidDataException(entry.Key);
			}
		}

		//現在のファイルを展開しない
		public void Skip()
		{
		}

		public void Close()
		{
			if (archive != null) {
				archive.Dispose();
				archive = null;
			}
		}

		protected void openArchive(ReaderOptions op)
		{
			archive = RarArchive.Open(new FileInfo(archivePath), op);
			entries = archive.Entries.ToList();
		}

		//次の分割ファイルの名前を知らせて失敗させる
		protected void missingVolume()
		{
			String last = archive.Volumes.Last().FileName ?? archivePath;
			// name.part1.rar is followed by name.part2.rar, name.rar by name.r00, name.r00 by name.r01.
			Match m = Regex.Match(last, @"(?:part(\d+)\.rar|\.r(\d\d)|\.rar)$", RegexOptions.IgnoreCase);
			String next;
			if (m.Groups[1].Success) {
				next = last.Substring(0, m.Groups[1].Index) + (Int32.Parse(m.Groups[1].Value) + 1).ToString().PadLeft(m.Groups[1].Length, '0') + ".rar";
			} else if (m.Groups[2].Success) {
				next = last.Substring(0, m.Groups[2].Index) + (Int32.Parse(m.Groups[2].Value) + 1).ToString("00");
			} else {
				next = Path.ChangeExtension(last, ".r00");
			}
			if (MissingVolume != null) {
				MissingVolume(this, new MissingVolumeEventArgs { VolumeName = next });
			}
			throw new FileNotFoundException(next);
		}
	}
}
