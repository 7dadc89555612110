namespace FileSADAME.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FileSADAME.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   圧縮デフォルトを取得します。
        /// </summary>
        public static string AllCompressDefault {
            get {
                return ResourceManager.GetString("AllCompressDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解凍デフォルトを取得します。
        /// </summary>
        public static string AllExtractDefault {
            get {
                return ResourceManager.GetString("AllExtractDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「圧縮」を取得します。
        /// </summary>
        public static string CompressTypeText {
            get {
                return ResourceManager.GetString("CompressTypeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「しめしめ」を取得します。
        /// </summary>
        public static string EndString {
            get {
                return ResourceManager.GetString("EndString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ぎょぎょ……IOエラーです。
        ///ディレクトリとファイルパスに対応した名称で正当なファイル名であるか調べてください。
        ///
        ///詳細は以下の通りです。
        ///{0}
        ///を取得します。
        /// </summary>
        public static string ErrorReport {
            get {
                return ResourceManager.GetString("ErrorReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解凍するファイルが複数あります。１つのファイルだけドロップしてください。を取得します。
        /// </summary>
        public static string ExtractMultipleFileError {
            get {
                return ResourceManager.GetString("ExtractMultipleFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このファイルにはパスワードがかけられています。
        ///「設定 ＞ 解凍（パスワード）」から解凍用のパスワードを入力して下さい。
        ///を取得します。
        /// </summary>
        public static string ExtractPasswordError {
            get {
                return ResourceManager.GetString("ExtractPasswordError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「解凍」を取得します。
        /// </summary>
        public static string ExtractTypeText {
            get {
                return ResourceManager.GetString("ExtractTypeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解凍に失敗しました。
        ///以下のエラーメッセージが表示される場合には、圧縮ファイルが破損しているなどパスワード確認以外が原因となっている場合がございます。
        ///
        ///{0}
        ///を取得します。
        /// </summary>
        public static string ExtractUnkownError {
            get {
                return ResourceManager.GetString("ExtractUnkownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ホーム」を取得します。
        /// </summary>
        public static string HomeString {
            get {
                return ResourceManager.GetString("HomeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   不正な圧縮ファイルです。
        ///を取得します。
        /// </summary>
        public static string InvalidCompressFile {
            get {
                return ResourceManager.GetString("InvalidCompressFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   filesadame_manual.txtを取得します。
        /// </summary>
        public static string ManualName {
            get {
                return ResourceManager.GetString("ManualName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   複数のフォルダーがあります。１つのフォルダーだけドロップしてください。を取得します。
        /// </summary>
        public static string MultipleDirectoriesError {
            get {
                return ResourceManager.GetString("MultipleDirectoriesError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ホームページのURLを取得します。
        /// </summary>
        public static string MyHPURL {
            get {
                return ResourceManager.GetString("MyHPURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダーじゃないです。１つのフォルダーをドロップしてください。を取得します。
        /// </summary>
        public static string NotDirectoryError {
            get {
                return ResourceManager.GetString("NotDirectoryError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このソフトについての説明を取得します。
        /// </summary>
        public static string SettingMenuAbout {
            get {
                return ResourceManager.GetString("SettingMenuAbout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   圧縮を取得します。
        /// </summary>
        public static string SettingMenuCompress {
            get {
                return ResourceManager.GetString("SettingMenuCompress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解凍を取得します。
        /// </summary>
        public static string SettingMenuExtract {
            get {
                return ResourceManager.GetString("SettingMenuExtract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   全体を取得します。
        /// </summary>
        public static string SettingMenuGeneral {
            get {
                return ResourceManager.GetString("SettingMenuGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   解凍（パスワード）を取得します。
        /// </summary>
        public static string SettingMenuPassword {
            get {
                return ResourceManager.GetString("SettingMenuPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このページの設定を取得します。
        /// </summary>
        public static string SettingMenuThisTime {
            get {
                return ResourceManager.GetString("SettingMenuThisTime", resourceCulture);
            }
        }
    }
}
