/*
 * Extracts and creates ZIP archives for a queue of paths, reporting progress and errors through
 * the shared quStatus object. ExtractAll reads each archive with Shift_JIS entry names, extracts
 * each entry into a folder named after the archive, then queues the archive for deletion and
 * flattens the result folder. Compress turns each top-level subdirectory of files[0] into a
 * sibling .zip, dropping ignored entries before saving. saveProgress is wired to each ZipFile
 * during Compress and converts the library's save events into per-entry progress, and it is also
 * where a pending cancel is passed back to the library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;

namespace FileSADAME
{
    public class ZipQueue : FileQueue
    {
        protected bool passwordFlag;

        public ZipQueue(string[] f, CommandInfo.ActionType t) : base(f, t) { }

        public override void ExtractAll()
        {
            ZipFile zip;
            // The same options object is reused for every archive, so all of them are read with
            // Shift_JIS entry names.
            ReadOptions op = new ReadOptions();
            op.Encoding = Encoding.GetEncoding("Shift_JIS");
            op.StatusMessageWriter = null;
            // WinRAR書庫を読み込んだとき、「ZipError.ワーキングストレージが不足しています。(HRESULT: 0x80070008)」
            // のエラーが出る。readProgressを停止させると進捗ガジェットの表示が止まるが、エラーは出なくなる。
            op.ReadProgress = null;
            string path;
            string arcWoExt;
            foreach (string str in files)
            {
                quStatus.ArcName = Path.GetFileName(str);
                quStatus.Report();

                path = Path.GetDirectoryName(str);
                arcWoExt = Path.GetFileNameWithoutExtension(str);
                // The output folder sits beside the archive under its name without extension, e.g.
                // C:\d\photos.zip extracts into C:\d\photos.
                path += @"\" + arcWoExt;

                passwordFlag = false;
                zip = null;

                try
                {
                    zip = ZipFile.Read(str, op);
                    // キャンセルされていたら終了
                    if (quStatus.CancelAll)
                    {
                        zip.Dispose();
                        // A cancel seen before extraction starts ends the whole queue; the current
                        // archive is neither counted nor deleted.
                        break;
                    }

                    // 常に上書き
                    zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                    // One configured password is applied to every entry of every archive; a wrong
                    // one surfaces as BadPasswordException below.
                    zip.Password = FiSADAConfig.Config.PwZip;

                    foreach (ZipEntry ent in zip.Entries)
                    {
                        // アーカイブファイル進捗を更新
                        quStatus.ArcFilePgValue = 0.0;
                        quStatus.ArcFileName = Path.GetFileName(ent.FileName);
                        quStatus.Report();

                        // 無視ファイルでなければ解凍
                        if (!isIgnore(ent.FileName) && isInsideFolder(path, ent.FileName))
                        {
                            // Entries that are ignored or whose path resolves outside the output
                            // folder are skipped but still get progress reports.
                            ent.Extract(path);
                        }

                        // アーカイブファイル進捗進捗を更新
                        quStatus.ArcFilePgValue = 100.0;
                        quStatus.Report();

                        // キャンセルされたら終了
                        if (quStatus.CancelAll)
                        {
                            zip.Dispose();
                            // Returning here skips AddArcCount, deletion and folder flattening for
                            // this archive.
                            return;
                        }
                    }

                    zip.Dispose();
                    zip = null;
                    // デストリクタでも解放してくれるか不明なので明示的に解放。

                    // 削除リストに追加
                    deleteFiles.Add(str);
                    // 圧縮ファイルを削除
                    deleteFileToRecycleBox(FiSADAConfig.Config.ExtDelete);

                    // フォルダが１個なら階層を削る作業
                    folderOptimize(path);
                }
                catch (BadPasswordException)
                {
                    // Failures are recorded per archive and the loop moves on, so one bad archive
                    // does not stop the queue.
                    quStatus.AddError(Path.GetFileName(str) + "\r\n" + Properties.Resources.ExtractPasswordError);

                    if (zip != null)
                    {
                        zip.Dispose();
                    }
                }
                catch (Exception e)
                {
                    quStatus.AddError(Path.GetFileName(str) + "\r\n" + Properties.Resources.ExtractUnkownError + e.Message);

                    if (zip != null)
                    {
                        zip.Dispose();
                    }
                }

                // Runs for failed archives as well, so the count tracks archives attempted rather
                // than extracted.
                quStatus.AddArcCount();
            }

            return;
        }

        /// <summary>
        /// The separator is appended to the root so a sibling folder does not match by prefix: with
        /// base C:\a\arc, entry ..\b.txt resolves to C:\a\b.txt and C:\a\arc2\x does not start with
        /// C:\a\arc\, so both return false. Comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(string baseDir, string entryName)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps read events to progress updates; any event not listed returns without reporting or
        /// checking cancel.
        /// </summary>
        protected void readProgress(object sender, ReadProgressEventArgs e)
        {
            // 関連イベントは以下３つ（Reading_Completedを使ってないだけかも）
            // Reading_BeforeReadEntry, Reading_AfterReadEntry, Reading_Completed
            switch (e.EventType)
            {
                case ZipProgressEventType.Reading_BeforeReadEntry:
                    quStatus.ArcFileName = "";
                    break;
                case ZipProgressEventType.Reading_AfterReadEntry:
                    quStatus.ArcFilePgValue = 100.0;
                    break;
                case ZipProgressEventType.Saving_EntryBytesRead:
                    quStatus.ArcFilePgValue = ((e.BytesTransferred * 100.0) / e.TotalBytesToTransfer);
                    break;
                default:
                    return;
            }

            if (quStatus.CancelAll)
            {
                e.Cancel = true;
                return;
            }
            quStatus.Report();
        }

        public override void Compress()
        {
            // サブディレクトリを取得
            string[] dir = Directory.GetDirectories(files[0], "*", SearchOption.TopDirectoryOnly);
            if (dir.Length > 0)
            {
                quStatus.SetArcMax(Properties.Resources.CompressTypeText, dir.Length);

                string cmp;
                ZipFile zip = null;
                List<string> delList = new List<string>();

                foreach (string str in dir)
                {
                    quStatus.ArcName = Path.GetFileName(str);
                    quStatus.Report();

                    // The archive is written next to the subdirectory, e.g. C:\d\x becomes
                    // C:\d\x.zip.
                    cmp = files[0] + @"\" + Path.GetFileName(str) + ".zip";

                    zip = new ZipFile(Encoding.GetEncoding("Shift_JIS"));
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(saveProgress);

                    // The empty second argument puts the folder's contents at the archive root
                    // instead of under a folder named after it.
                    zip.AddDirectory(str, "");

                    foreach (var ent in zip.Entries)
                    {
                        if (isIgnore(ent.FileName))
                        {
                            // Names are collected first and removed after the loop so the Entries
                            // collection is not changed while it is being enumerated.
                            delList.Add(ent.FileName);
                        }
                    }

                    foreach (string s in delList)
                    {
                        zip.RemoveEntry(s);
                    }
                    delList.Clear();

                    if (quStatus.CancelAll)
                    {
                        zip.Dispose();
                        break;
                    }

                    try
                    {
                        // No catch here: a save error disposes the ZipFile and then propagates out
                        // of Compress, ending the remaining subdirectories.
                        zip.Save(cmp);
                    }
                    finally
                    {
                        zip.Dispose();
                    }

                    if (quStatus.CancelAll)
                    {
                        // A cancel raised during the save leaves the source folder in place and
                        // uncounted.
                        break;
                    }

                    deleteFiles.Add(str);
                    quStatus.AddArcCount();

                    deleteFileToRecycleBox(FiSADAConfig.Config.CmpDelete);
                }
            }

            return;
        }
        protected void saveProgress(object sender, SaveProgressEventArgs e)
        {
            switch (e.EventType)
            {
                case ZipProgressEventType.Saving_BeforeWriteEntry:
                    quStatus.ArcFileName = Path.GetFileName(e.CurrentEntry.FileName);
                    break;
                case ZipProgressEventType.Saving_AfterWriteEntry:
                    quStatus.ArcFilePgValue = 100.0;
                    break;
                case ZipProgressEventType.Saving_EntryBytesRead:
                    // Percent of the current entry, e.g. 512 of 2048 bytes gives 25.0.
                    quStatus.ArcFilePgValue = ((e.BytesTransferred * 100.0) / e.TotalBytesToTransfer);
                    break;
                default:
                    return;
            }

            if (quStatus.CancelAll)
            {
                // Setting Cancel asks the library to stop the save in progress; Compress then sees
                // CancelAll after Save and stops.
                e.Cancel = true;
                return;
            }
            quStatus.Report();
        }
    }
}
