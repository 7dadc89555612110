/*
 * Runs queued compress and extract jobs and holds the helpers they share. Jobs wait in one static
 * queue guarded by a lock: AddQueue enqueues a job and builds its status controls, GetQueue hands
 * out the next job that is not cancelled, and Execute runs it with a BackgroundWorker. An extract
 * job scans a directory for zip and rar archives and drops later rar volumes. It then hands each
 * set to a ZipQueue or RarQueue that reports through this job's window handle and status object.
 * Subclasses use the ignore-list matching, recycle-bin deletion and folder optimization defined
 * here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace FileSADAME
{
	public class FileQueue
	{
		/// <summary>
		/// Shared by every instance and accessed only under lock(fq) in AddQueue, GetQueue and
		/// HasQueue.
		/// </summary>
		protected static Queue<FileQueue> fq = new Queue<FileQueue>();
		protected String[] files;
		/// <summary>
		/// Archives waiting to be sent to the recycle bin; deleteFileToRecycleBox empties it after
		/// each use.
		/// </summary>
		protected List<String> deleteFiles;
		protected List<String> ignoreList;
		protected CommandInfo.ActionType type;
		/// <summary>
		/// Owner window handle for the shell delete operations, set by AddStatusControls or copied
		/// in CopyStatus.
		/// </summary>
		protected IntPtr hWnd;
		protected QueueStatus quStatus;

		#region アンマネージコード設定
		public enum FOFunc : uint
		{
			FO_MOVE = 0x0001,	//ファイル移動
			FO_COPY = 0x0002,	//ファイルコピー
			FO_DELETE = 0x0003,	//ファイル削除
			FO_RENAME = 0x0004	//ファイル名変更
		}
		public enum FOFlags : ushort
		{
			FOF_MULTIDESTFILES       = 0x0001,
			FOF_CONFIRMMOUSE         = 0x0002,
			FOF_SILENT               = 0x0004,
			FOF_RENAMEONCOLLISION    = 0x0008,
			FOF_NOCONFIRMATION       = 0x0010,
			FOF_WANTMAPPINGHANDLE    = 0x0020,
			FOF_ALLOWUNDO            = 0x0040,
			FOF_FILESONLY            = 0x0080,
			FOF_SIMPLEPROGRESS       = 0x0100,
			FOF_NOCONFIRMMKDIR       = 0x0200,
			FOF_NOERRORUI            = 0x0400,
			FOF_NOCOPYSECURITYATTRIBS= 0x0800,
			FOF_NORECURSION          = 0x1000,
			FOF_NO_CONNECTED_ELEMENTS= 0x2000,
			FOF_WANTNUKEWARNING      = 0x4000,
			FOF_NORECURSEREPARSE     = 0x8000,
		}
		/// <summary>
		/// Field order and types follow the Win32 SHFILEOPSTRUCTW layout: fFlags is a 16-bit value,
		/// and the Boolean marshals as a 4-byte BOOL by default.
		/// </summary>
		public struct SHFILEOPSTRUCT
		{
			public IntPtr           hwnd;                  // メッセージ・ダイアログをプログラム本体が管理する「ウィンドウ」に関連づける為の引数
			public FOFunc          wFunc;                  // 実行するファイル操作
			[MarshalAs(UnmanagedType.LPWStr)]
			public String          pFrom;                  // 操作の対象となるファイル(配列/NULL終端/2N個指定可能)
			[MarshalAs(UnmanagedType.LPWStr)]
			public String          pTo;                    // 同上(形式は同一であること)
			public FOFlags         fFlags;                 // 本API呼出しの「オプション」に該当
			public Boolean         fAnyOperationsAborted;  // 戻り:処理の成否(TRUEで失敗)
			public IntPtr          hNameMappings;          // 戻り:置換処理「リスト構体」ポインタ
			[MarshalAs(UnmanagedType.LPWStr)]
			public String          lpszProgressTitle;      // プログレスダイアログのタイトル(文字列ポインタ)
		}

		[DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);
		#endregion

		public FileQueue(String[] f, CommandInfo.ActionType t)
		{
			files = f;
			type = t;
			deleteFiles = new List<String>();
			quStatus = new QueueStatus();
		}

		public void AddStatusControls(MainWindow mw)
		{
			// The window handle is captured here so later shell calls have an owner window;
			// files[0] names the item shown in the status control.
			hWnd = new System.Windows.Interop.WindowInteropHelper(mw).Handle;
			Image im;
			switch (type) {
			case CommandInfo.ActionType.Extract:
				im = App.GetImageResource("extract", 16, 16);
				break;
			case CommandInfo.ActionType.Compress:
				im = App.GetImageResource("box", 16, 16);
				break;
			default:
				im = new Image();
				break;
			}
			quStatus.MakeStatusControl(mw, im, files[0]);
		}

		//ワーカと表示情報をコピー
		public void CopyStatus(IntPtr hwnd, QueueStatus qurs)
		{
			// Lets a ZipQueue or RarQueue report into the parent job's status control and cancel
			// state instead of its own.
			hWnd = hwnd;
			quStatus = qurs;
		}

		public QueueStatus Execute(BackgroundWorker wk)
		{
			// A job cancelled before it starts returns null without touching any file.
			if (quStatus.CancelAll) {
				return null;
			}
			try {
				quStatus.SetWorker(wk);
				switch (type) {
				case CommandInfo.ActionType.Compress:
					setIgnoreList(FiSADAConfig.Config.CmpNotCompressFile);
					Compress();
					break;
				case CommandInfo.ActionType.Extract:
					setExtractFiles();
					break;
				}
			} catch (Exception ex) {
				// Any exception is recorded as an error on the status instead of ending the
				// worker.
				quStatus.AddError(ex.Message);
			}
			// When EndClose returns true, Execute returns null; otherwise the caller gets the
			// status back.
			if (quStatus.EndClose()) {
				return null;
			}
			return quStatus;
		}
		/// <summary>
		/// Empty in the base class, so a Compress job only does work through a subclass that
		/// overrides Compress.
		/// </summary>
		virtual public void Compress() { }
		virtual public void ExtractAll() { }

		//拡張子で圧縮ファイルを区別し、キューへ追加
		protected void setExtractFiles()
		{
			//Queueを分ける
			String[] zips = GetCompressFiles(files[0], ".zip");
			// files[0] is treated as a directory here, and only its top level is scanned.
			String[] rars = GetCompressFiles(files[0], ".rar");
			if (rars.Length > 0) {
				checkRarList(ref rars);
			}
			if (zips.Length + rars.Length == 0) {
				return;
			}
			// The total is set after volume filtering, so a three-part rar set counts as one
			// archive.
			quStatus.SetArcMax(Properties.Resources.ExtractTypeText, zips.Length + rars.Length);
			if (zips.Length > 0) {
				ZipQueue aq = new ZipQueue(zips, CommandInfo.ActionType.Extract);
				aq.CopyStatus(hWnd, quStatus);
				aq.setIgnoreList(FiSADAConfig.Config.ExtNotExtractFile);
				aq.ExtractAll();
			}
			// A cancel during zip extraction skips the rar archives.
			if (quStatus.CancelAll) {
				return;
			}
			if (rars.Length > 0) {
				RarQueue aq = new RarQueue(ref rars, CommandInfo.ActionType.Extract);
				aq.CopyStatus(hWnd, quStatus);
				aq.setIgnoreList(FiSADAConfig.Config.ExtNotExtractFile);
				aq.ExtractAll();
			}
		}
		//ディレクトリ内から拡張子でファイルを選別し配列で戻す
		protected String[] GetCompressFiles(String dir, String ext)
		{
			//大文字拡張子に対応
			String[] files;

			// The wildcard search alone is not exact, because Windows matching of a three-letter
			// extension also returns longer ones such as .zipx. The loop keeps only names whose
			// lower-cased extension equals ext, so A.ZIP is kept and B.zipx is not.
			files = Directory.GetFiles(dir, "*"+ext, SearchOption.TopDirectoryOnly);
			List<String> zipfile = new List<string>();
			foreach (String fi in files) {
				if (Path.GetExtension(fi).ToLower() == ext) {
					zipfile.Add(fi);
				}
			}
			return zipfile.ToArray();
		}

		//分割rarファイルを削除する
		protected void checkRarList(ref String[] rars)
		{
			// Each pass of removeRarPart takes the first entry off oldRars, so the loop ends after
			// one pass per name and keeps the original order.
			List<String> oldRars = new List<string>(rars);
			List<String> newRars = new List<string>();
			while (oldRars.Count > 0) {
				String nr = removeRarPart(ref oldRars);
				if (nr != null) {
					newRars.Add(nr);
				}
			}
			rars = newRars.ToArray();
		}

		//一つずつ判定
		protected String removeRarPart(ref List<String> oldRars)
		{
			String rarname = oldRars[0];
			oldRars.RemoveAt(0);
			// For set.part2.rar the name without extension is set.part2 and the last dot-segment
			// is part2. Its prefix matches part case-insensitively and 2 parses, so null is
			// returned and that volume is dropped. By contrast, set.part1.rar, set.part01.rar,
			// name.rar, a.part.rar and x.partA.rar are all kept.
			String s = Path.GetFileNameWithoutExtension(rarname);
			String[] sv = s.Split('.');
			Int32 svlen = sv.Length;
			if (svlen <= 1) {
				return rarname;
			}
			String p = sv[svlen - 1];
			//part1.rarなどの2ファイル以上か
			if (p.Length <= 4) {
				return rarname;
			}
			String pn = p.Substring(0, 4);
			if (String.Compare("part", pn, true) != 0) {
				return rarname;
			}
			String pnum = p.Substring(4);
			try {
				Int32 pnp = Int32.Parse(pnum);
				if (pnp == 1) {
					return rarname;
				}
			} catch(Exception) {
				return rarname;
			}
			//part1以外のrarの場合はnullを返す
			return null;
		}

		//ファイルをゴミ箱へ送る
		protected void deleteFileToRecycleBox(Boolean exec)
		{
			if (exec) {
				SHFILEOPSTRUCT sf;
				sf = new SHFILEOPSTRUCT();
				sf.hwnd = hWnd;
				sf.wFunc = FOFunc.FO_DELETE;
				sf.pTo = null;
				// FOF_ALLOWUNDO sends the file to the recycle bin instead of deleting it outright,
				// and the other two flags suppress the confirmation and progress UI.
				sf.fFlags = FOFlags.FOF_ALLOWUNDO | FOFlags.FOF_NOCONFIRMATION | FOFlags.FOF_SILENT;
				sf.fAnyOperationsAborted = false;
				sf.hNameMappings = IntPtr.Zero;
				foreach (String df in deleteFiles) {
					// The shell reads pFrom as a list ended by two null characters, so each path
					// is terminated that way and sent in its own call.
					sf.pFrom = df + '\0' + '\0';
					SHFileOperation(ref sf);
				}
			}
			// The list is cleared even when exec is false, so archives left in place do not carry
			// over to the next deletion.
			deleteFiles.Clear();
		}

		//指定したファイルは無視する
		protected Boolean isIgnore(String fname)
		{
			// Each path segment is tested on its own, so a pattern such as __MACOSX* excludes
			// every entry inside that folder. Empty segments from leading or doubled separators
			// are skipped, which also stops the ^$ pattern made from a blank list line from
			// matching them.
			String fileName = fname.Replace("\\", "/");
			String[] dirFileName = fileName.Split('/');
			foreach (String fn in dirFileName) {
				if (fn == "") {
					continue;
				}
				foreach (String il in ignoreList) {
					if (Regex.IsMatch(fn, il, RegexOptions.IgnoreCase)) {
						return true;
					}
				}
			}
			return false;
		}

		//ignoreListを設定するメソッド
		protected void setIgnoreList(String flist)
		{
			ignoreList = new List<string>();
			//改行コードを無視
			flist = flist.Replace("\r", "");
			String[] il = flist.Split('\n');
			foreach (String s in il) {
				String iv = escapeMatch(s);
				ignoreList.Add(iv);
			}
		}

		//文字列を正規表現用に
		protected String escapeMatch(String s)
		{
			//配列が保持する文字列の実際のUnicode文字を反復処理する列挙子を取得します。 
			TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(s);
			// Text elements keep a base character and its combining marks together, so each is
			// escaped as one unit.
			StringBuilder sb = new StringBuilder();
			sb.Append("^");
			while (enumerator.MoveNext()) {
				String c = enumerator.Current.ToString();
				// Only ? and * act as wildcards: *.url becomes ^.*\.url$ and ?.txt becomes
				// ^.\.txt$. The anchors make each pattern match a whole segment.
				switch (c) {
				case "?":
					sb.Append(".");
					break;
				case "*":
					sb.Append(".*");
					break;
				default:
					sb.Append(Regex.Escape(c));
					break;
				}
			}
			sb.Append("$");

			return sb.ToString();
		}

		//展開先が1階層フォルダならフォルダを引き上げ
		protected void folderOptimize(String dir)
		{
			if (FiSADAConfig.Config.ExtOptimize) {
				FolderOptimize fo = new FolderOptimize();
				fo.start(dir);
			}
		}

		public static void AddQueue(FileQueue aq, MainWindow mw)
		{
			lock(fq) {
				fq.Enqueue(aq);
			}
			aq.AddStatusControls(mw);
		}
		public static FileQueue GetQueue()
		{
			// Forces a garbage collection before each job is handed out.
			FreeMemory();
			FileQueue aq = null;
			lock(fq) {
				while (fq.Count > 0) {
					aq = fq.Dequeue();
					// Cancelled jobs are dequeued and discarded; null is returned when no runnable
					// job is left.
					if (!aq.quStatus.CancelAll) {
						break;
					}
					aq = null;
				}
			}
			return aq;
		}

		public static Boolean HasQueue()
		{
			lock(fq) {
				return fq.Count > 0;
			}
		}

		public static void FreeMemory()
		{
			GC.Collect();
		}
	}
}
