/*
 * Holds the application's settings in one shared instance and builds the settings pages bound to
 * them. The queue classes read the static Config field when they compress or extract.
 * SetPageBindeing picks a page by the text of the clicked menu entry, sets the page's DataContext
 * to this object and binds its controls through GetBinding, so edits go straight into the
 * properties. SetDefault fills in the top-most flag and the compression and extraction defaults.
 */
using System;
using System.Xml.Xsl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;

namespace FileSADAME
{
	//設定ファイル読み書き用のクラス
	public class FiSADAConfig : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged メンバ
		/// <summary>
		/// Shared instance that other classes read as FiSADAConfig.Config; as a static reference
		/// field it stays null until something assigns it.
		/// </summary>
		static public FiSADAConfig Config;
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region 設定変数定義
		//前面表示設定
		private Boolean _genTopMost;
		public Boolean GenTopMost
		{
			get { return _genTopMost; }
			// The setter also pushes the value onto the main window, so
			// Application.Current.MainWindow must exist whenever this is set, including from
			// SetDefault.
			set { _genTopMost = value; Application.Current.MainWindow.Topmost = _genTopMost; }
		}
		//終了時動作
		public Int32 DtEndOperation { get; set; }
		//zipパスワード
		public String PwZip { get; set; }
		//rarパスワード
		public String PwRar { get; set; }
		//圧縮後フォルダ削除設定
		public Boolean CmpDelete { get; set; }
		//圧縮除外リスト
		public String CmpNotCompressFile { get; set; }
		//展開除外リスト
		public String ExtNotExtractFile { get; set; }
		//展開後書庫削除設定
		public Boolean ExtDelete { get; set; }
		//1階層フォルダ解消
		public Boolean ExtOptimize { get; set; }
		#endregion

		//NotifyPropertyChanged
		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		//設定メニューからウィンドウへページを返す
		public Page SetPageBindeing(TextBlock tb)
		{
			if (tb == null) {
				return null;
			}
			// Pages are chosen by comparing the menu text with localized resource strings. Text
			// that matches none of them returns null, and so does a null TextBlock.
			if (tb.Text == Properties.Resources.SettingMenuThisTime) {
				ThisTimePage ttc = new ThisTimePage();
				ttc.ThisTimeCombo.Items.Add("何もしない");
				ttc.ThisTimeCombo.Items.Add("休止状態");
				ttc.ThisTimeCombo.Items.Add("シャットダウン");
				// The three items take indices 0 to 2, which is the range DtEndOperation holds
				// through the SelectedIndex binding. Index 0 is selected first, then the TwoWay
				// binding applies the stored value.
				ttc.ThisTimeCombo.SelectedIndex = 0;
				ttc.DataContext = this;
				ttc.ThisTimeCombo.SetBinding(Selector.SelectedIndexProperty, GetBinding("DtEndOperation"));
				return ttc;
			}
			if (tb.Text == Properties.Resources.SettingMenuGeneral) {
				GeneralPage gp = new GeneralPage();
				gp.DataContext = this;
				gp.TopMostCheck.SetBinding(ToggleButton.IsCheckedProperty, GetBinding("GenTopMost"));
				return gp;
			}
			if (tb.Text == Properties.Resources.SettingMenuPassword) {
				PasswordPage pp = new PasswordPage();
				pp.DataContext = this;
				pp.ZipPassword.SetBinding(TextBox.TextProperty, GetBinding("PwZip"));
				pp.RarPassword.SetBinding(TextBox.TextProperty, GetBinding("PwRar"));
				return pp;
			}
			if (tb.Text == Properties.Resources.SettingMenuCompress) {
				CompressPage cp = new CompressPage();
				cp.DataContext = this;
				cp.DeleteFolderCheck.SetBinding(ToggleButton.IsCheckedProperty, GetBinding("CmpDelete"));
				cp.NotCompressList.SetBinding(TextBox.TextProperty, GetBinding("CmpNotCompressFile"));
				return cp;
			}
			if (tb.Text == Properties.Resources.SettingMenuExtract) {
				ExtractPage ep = new ExtractPage();
				ep.DataContext = this;
				ep.DeleteFileCheck.SetBinding(ToggleButton.IsCheckedProperty, GetBinding("ExtDelete"));
				ep.FolderOptimizeCheck.SetBinding(ToggleButton.IsCheckedProperty, GetBinding("ExtOptimize"));
				ep.NotExtractList.SetBinding(TextBox.TextProperty, GetBinding("ExtNotExtractFile"));
				return ep;
			}
			if (tb.Text == Properties.Resources.SettingMenuAbout) {
				AboutPage ap = new AboutPage();
				ap.DataContext = this;
				return ap;
			}
			return null;
		}

		//設定初期化
		public void SetDefault()
		{
			// Only the top-most flag and the compression and extraction options are reset;
			// DtEndOperation and both passwords keep their values. Each ignore list holds one
			// wildcard pattern per CRLF-separated line, the form that FileQueue.setIgnoreList
			// turns into regular expressions.
			GenTopMost = false;
			CmpNotCompressFile = "__MACOSX*\r\n*.DS_Store*\r\n.svn*\r\nThumbs.db*\r\ndesktop.ini";
			CmpDelete = true;
			ExtNotExtractFile = "__MACOSX*\r\n*.DS_Store*\r\n.svn*\r\nThumbs.db*\r\ndesktop.ini\r\n*.url";
			ExtDelete = true;
			ExtOptimize = true;
		}

		//Binding共通設定
		public Binding GetBinding(String prop)
		{
			// TwoWay mode with the PropertyChanged trigger writes each change in the control, such
			// as every keystroke in a TextBox, back to the property at once. The path resolves
			// against the page's DataContext, which SetPageBindeing sets to this object before
			// binding.
			return new Binding(prop){
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
		}

	}

}
