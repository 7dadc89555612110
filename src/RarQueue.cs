/*
 * Extracts rar archives one by one, each into a new folder named after the archive and placed next
 * to it, using the Unrar header loop and events. The event handlers update the shared status, stop
 * on cancel, collect extra volumes and supply the configured password. The flags they set decide
 * which error is reported when extraction fails. After each archive, the volumes it used may be
 * sent to the recycle bin and the output folder optimized.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace FileSADAME
{
	public class RarQueue : FileQueue
	{
		/// <summary>
		/// Every volume opened for the current archive, starting with the first; these are copied
		/// to deleteFiles only after a complete extraction.
		/// </summary>
		protected List<String> dlMulti;
		protected Boolean passwordFlag;
		protected Boolean multipleFlag;

		public RarQueue(ref String[] f, CommandInfo.ActionType t) : base(f, t)
		{
		}

		override public void ExtractAll()
		{
			dlMulti = new List<String>();
			foreach (String file in files) {
				quStatus.ArcName = Path.GetFileName(file);
				quStatus.Report();
				//フォルダ名をつくる
				//パスワード付きは何度も往復するので、フォルダで分けておいた方が安全
				String dir = Path.GetDirectoryName(file);
				String fname = Path.GetFileNameWithoutExtension(file);
				// For C:\in\set.part1.rar the output folder becomes C:\in\set.part1.
				dir = dir + "\\" + fname;
				// Both flags are reset for each archive because the event handlers set them during
				// extraction.
				passwordFlag = false;
				multipleFlag = false;
				Unrar unr = null;
				try {
					Directory.CreateDirectory(dir);
					unr = new Unrar();
					unr.DestinationPath = dir;
					unr.Open(file, Unrar.OpenMode.Extract);
					unr.ExtractionProgress += new ExtractionProgressHandler(unrar_ExtractionProgress);
					unr.MissingVolume += new MissingVolumeHandler(unrar_MissingVolume);
					unr.NewVolume += new NewVolumeHandler(unrar_NewVolume);
					unr.PasswordRequired += new PasswordRequiredHandler(unrar_PasswordRequired);
					dlMulti.Add(file);
					while (unr.ReadHeader()) {
						// Entries whose path matches the extract ignore list are skipped instead
						// of written.
						if (!isIgnore(unr.CurrentFile.FileName)) {
							unr.Extract();
						} else {
							unr.Skip();
						}
					}
					unr.Close();
					// A cancel leaves the loop before the volumes are queued for deletion, so
					// nothing is deleted or optimized for that archive.
					if (quStatus.CancelAll) {
						break;
					}
					deleteFiles.AddRange(dlMulti);
				} catch (Exception ex) {
					//Cancelボタン
					if (quStatus.CancelAll) {
						if (unr != null) {
							unr.Close();
						}
						break;
					}
					// A missing volume has already reported its own error, so nothing more is
					// added. Otherwise, a password request before the failure makes it a password
					// error.
					if (!multipleFlag) {
						if (passwordFlag) {
							quStatus.AddError(Path.GetFileName(file) + "\r\n" + Properties.Resources.ExtractPasswordError);
						} else {
							quStatus.AddError(Path.GetFileName(file) + "\r\n" + Properties.Resources.ExtractUnkownError + ex.Message);
						}
					}
					if (unr != null) {
						unr.Close();
					}
				}
				dlMulti.Clear();
				// Runs after both success and failure, but deleteFiles only holds volumes after a
				// success, so a failed archive is kept.
				deleteFileToRecycleBox(FiSADAConfig.Config.ExtDelete);
				folderOptimize(dir);
				quStatus.AddArcCount();
			}
		}
		void unrar_ExtractionProgress(object sender, ExtractionProgressEventArgs e)
		{
			if (quStatus.CancelAll) {
				//Cancelボタンが押されてたら中断
				e.ContinueOperation = false;
				return;
			}
			quStatus.ArcFileName = Path.GetFileName(e.FileName);
			quStatus.ArcFilePgValue = e.PercentComplete;
			quStatus.Report();
		}
		void unrar_NewVolume(object sender, NewVolumeEventArgs e)
		{
			// Each further volume is recorded so the whole set can be deleted together.
			dlMulti.Add(e.VolumeName);
			quStatus.ArcName = Path.GetFileName(e.VolumeName);
			quStatus.Report();
		}
		void unrar_MissingVolume(object sender, MissingVolumeEventArgs e)
		{
			multipleFlag = true;
			quStatus.AddError(Path.GetFileName(e.VolumeName) + "\r\n" + Properties.Resources.ExtractMultipleFileError);
		}
		void unrar_PasswordRequired(object sender, PasswordRequiredEventArgs e)
		{
			passwordFlag = true;
			// The single configured rar password is offered, and passwordFlag marks the archive as
			// encrypted for error reporting.
			e.Password = FiSADAConfig.Config.PwRar;
		}
	}
}
