using System;
using System.IO;
using System.Xml.Serialization;

namespace FiSADAConfig
{
	//設定とウィンドウ位置をXMLで読み書きするクラス
	public static class XMLAccess
	{
		//保存先 %APPDATA%\FileSADAME
		private const String configFile = "FiSADAConfig.xml";
		private const String windowFile = "WindowPlacement.xml";

		//設定を読み込む。初回起動時は初期設定
		public static void LoadConfig()
		{
			FileSADAME.FiSADAConfig.Config = load<FileSADAME.FiSADAConfig>(configFile);
			if (FileSADAME.FiSADAConfig.Config == null) {
				FileSADAME.FiSADAConfig.Config = new FileSADAME.FiSADAConfig();
				FileSADAME.FiSADAConfig.Config.SetDefault();
			}
		}

		//設定を保存
		public static void SaveConfig()
		{
			save(configFile, FileSADAME.FiSADAConfig.Config);
		}

		//ウィンドウ位置を読み込む。保存されていなければnull
		public static WindowPlacement LoadWindowPosition()
		{
			return load<WindowPlacement>(windowFile);
		}

		//ウィンドウ位置を保存
		public static void SaveWindowPosition(WindowPlacement wp)
		{
			save(windowFile, wp);
		}

		private static String getPath(String name)
		{
			String dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FileSADAME");
			// CreateDirectory does nothing when the folder exists, so load and save can both call
			// this, and the first save always has a folder to write into.
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		private static T load<T>(String name) where T : class
		{
			String path = getPath(name);
			// A missing file gives null, which LoadConfig turns into defaults and
			// LoadWindowPosition hands back as nothing saved; a file that does not parse throws
			// instead.
			if (!File.Exists(path)) {
				return null;
			}
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
				return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
			}
		}

		private static void save<T>(String name, T obj)
		{
			// FileMode.Create empties an existing file, so a shorter document leaves no tail of
			// the old one behind.
			using (FileStream fs = new FileStream(getPath(name), FileMode.Create)) {
				new XmlSerializer(typeof(T)).Serialize(fs, obj);
			}
		}
	}
}
