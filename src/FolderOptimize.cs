using System;
using System.IO;

namespace FileSADAME
{
	//展開先が1階層フォルダならフォルダを引き上げるクラス
	public class FolderOptimize
	{
		//dirがフォルダ1つだけを持つなら、その中身をdirへ移してフォルダを消す
		public void start(String dir)
		{
			if (!Directory.Exists(dir) || Directory.GetFiles(dir).Length > 0) {
				return;
			}
			String[] dirs = Directory.GetDirectories(dir);
			if (dirs.Length != 1) {
				return;
			}
			// The folder is renamed first, so an entry inside it with its own name can move up.
			String tmp = Path.Combine(dir, Path.GetRandomFileName());
			Directory.Move(dirs[0], tmp);
			foreach (String f in Directory.GetFiles(tmp)) {
				File.Move(f, Path.Combine(dir, Path.GetFileName(f)));
			}
			foreach (String d in Directory.GetDirectories(tmp)) {
				Directory.Move(d, Path.Combine(dir, Path.GetFileName(d)));
			}
			Directory.Delete(tmp);
		}
	}
}
