/*
 * Turns a ListBoxItem into a row for one CommandInfo that can also act as a drop target.
 * SetExecutableInfo must run before the item is used: it stores the command, builds the
 * icon-and-text content with a gray bottom rule, and, for Compress or Extract, enables dropping
 * and hooks the handlers. On a drop, folderDrop accepts exactly one existing folder path. The
 * matching handler then passes that one-element array to the main window's AddQueue, as a ZipQueue
 * for Compress or a FileQueue for Extract.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;


namespace FileSADAME
{
    /**
    ListBoxItemを元に汎用的な実行リストアイテムを構築するクラス
    */
    public class ExecutableListBoxItem : ListBoxItem
    {
        protected CommandInfo cmdInfo;  /** 実行の情報 */

        /** スタティックコンストラクタ */
        static ExecutableListBoxItem()
        {
        }

        /** 実行の情報をセットする 
        @param cmi 実行の情報
        */
        public void SetExecutableInfo(CommandInfo cmi)
        {
            // Kept so the drop handlers can pass the command's type on to the queued job.
            cmdInfo = cmi;
            StackPanel sp = new StackPanel();
            // The TextBlock's binding to Name resolves through this DataContext, so renaming the
            // command updates the row.
            sp.DataContext = cmi;
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
            sp.Margin = new System.Windows.Thickness(2, 4, 2, 4);
            //ホームじゃないなら
            if (cmi.Type != CommandInfo.ActionType.Home)
            {
                sp.Children.Add(cmi.GetIcon(16, 16));
            }
            TextBlock tb = new TextBlock();
            tb.SetBinding(TextBlock.TextProperty, cmi.GetCommandBinding());

            tb.VerticalAlignment = VerticalAlignment.Center;
            sp.Children.Add(tb);

            Border b = new Border();
            b.BorderBrush = new SolidColorBrush(Colors.Gray);
            b.BorderThickness = new Thickness(0, 0, 0, 1);
            b.Padding = new Thickness(2, 4, 2, 4);

            b.Child = sp;
            // Stretch lets the border's bottom rule span the full width of the row.
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            Content = b;

            // Only Compress and Extract rows accept drops; Home rows get no drop handling at all.
            switch (cmi.Type)
            {
                case CommandInfo.ActionType.Compress:
                    AllowDrop = true;
                    Drop += compressDrop;
                    DragOver += itemDragOver;
                    break;
                case CommandInfo.ActionType.Extract:
                    AllowDrop = true;
                    Drop += extractDrop;
                    DragOver += itemDragOver;
                    break;
                default:
                    break;
            }
        }

        /** 
        実行リストにドロップされた時の実行（圧縮）

        @param sender 送信オブジェクト
        @param e 引数
        */
        protected void compressDrop(object sender, DragEventArgs e)
        {
            string[] files = null;
            if (folderDrop(ref files, sender, e))
            { 
                MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
                window.AddQueue(new ZipQueue(files, cmdInfo.Type));
            }
        }

        /** 
        実行リストにドロップされた時の実行（解凍）

        @param e 引数
        */
        protected void extractDrop(object sender, DragEventArgs e)
        {
            string[] files = null;
            if (folderDrop(ref files, sender, e))
            {
                MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;
                window.AddQueue( new FileQueue(files, cmdInfo.Type));
            }
        }

        /** 
        フォルダーかどうかを判定した後のエラーハンドリングと対応　

        @param e 引数
        @returns 正常に処理がなされたならばtrue、それ以外はfalse
        */
        protected bool folderDrop(ref string[] files, object sender, DragEventArgs e)
        {
            try
            {
                // Data that is not a file list yields null, and the method then returns false
                // without showing any message.
                files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
                if (files != null)
                {
                    // Two dropped folders, or a folder plus a file, show the multiple-items
                    // message; a single file shows the not-a-folder message. This applies to
                    // Extract rows as well.
                    if (files.Length == 1) {
                        if (Directory.Exists(files[0])) { 
                            return true;
                        } else { 
                            //フォルダーじゃない
                            MessageBox.Show(Properties.Resources.NotDirectoryError,
                                "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    } else { 
                        //フォルダーが複数ドロップされた
                        MessageBox.Show(Properties.Resources.MultipleDirectoriesError,
                            "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception exception) {
                // Any exception from reading the drop data or checking the path is shown as its
                // raw message, and the drop is treated as rejected.
                MessageBox.Show(exception.Message);
            }
            return false;
        }

        /** 
        アイテム上をドラッグ中の動き

        @param e 引数
        */
        protected void itemDragOver(object sender, DragEventArgs e)
        {
            // The event is marked handled only when a file list is being dragged; other data falls
            // through to default handling.
            e.Handled = e.Data.GetDataPresent(DataFormats.FileDrop);

            if (e.Handled)
            {
                ListBoxItem item = sender as ListBoxItem;
                if (item != null)
                {
                    // Selecting the hovered row in its ListBox highlights which command will
                    // receive the drop.
                    ListBox parent = this.Parent as ListBox;
                    if (parent != null) { 
                        parent.SelectedItem = item;
                    }
                }
            }
        }
    }
}
