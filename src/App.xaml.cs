using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Controls;
using System.Diagnostics;

namespace FileSADAME
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /** 多重起動を防ぐためのMutex */
        private Mutex mutex = new Mutex(false, "FileSADAME");

        /** 表示を戻すフラグ */
        private const int SW_RESTORE = 9;

        /**  
        指定したウィンドウをアクティブにします
        @param hWnd アクティブにするウィンドウのウィンドハンドル
        @returns ウィンドウがアクティブにくる場合はtrue　アクティブにならない場合はfalse
        */
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /**  
        指定したウィンドウの表示状態を設定します
        @param hWnd 表示状態を設定するウィンドウのウィンドウハンドル
        @param nCmdShow ウィンドウの表示状態を指定します
        @returns ウィンドウが表示されていた場合はtrue　表示されていなかった場合はfalse
        */
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /**  
        ウィンドウが最小化表示されているか判定します
        @param hWnd ウィンドウのウィンドウハンドル
        @returns ウィンドウが最小化表示されていればtrue　最小化表示されていない場合はfalse
        */
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /** 画像をリソースから取得する 
        @param imgName リソースが格納されているフォルダからの相対パス
        @param w 幅
        @param h 高さ
        */
        public static System.Windows.Controls.Image GetImageResource(String imgName, int w, int h)
        {
            return new System.Windows.Controls.Image()
            {
                Source = new BitmapImage(new Uri("/Images/" + imgName + ".png", UriKind.Relative)),
                Width = w,
                Height = h
            };
        }


        /** アプリケーション開始時の処理 */
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // A zero timeout tests the named mutex without blocking. False means another instance
            // already owns it.
            if (!mutex.WaitOne(0, false))
            {
                //2つめの起動
                Process prevProc = GetPreviousProcess();

                //既存のウィンドウを最前面に持ってくる
                if (prevProc != null)
                {
                    // The handle is zero when the other process has no main window yet, for
                    // example while it is still starting, so nothing is brought forward.
                    if (prevProc.MainWindowHandle != IntPtr.Zero)
                    {
                        WakeupWindow(prevProc.MainWindowHandle);
                    }
                }

                //2つめの起動はMutex解放して即終了
                mutex.Close();
                // Clearing the field stops Application_Exit from calling ReleaseMutex on a mutex
                // this instance never acquired.
                mutex = null;
                Shutdown();
            }
        }

        /** アプリケーション終了時の処理
        */
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            //Mutex解放
            if (mutex != null)
            {
                //解放
                mutex.ReleaseMutex();
                // The release happens on the Exit event, so the mutex must be released on the same
                // thread that acquired it in Startup.
                mutex.Close();
            }
        }

        /** ウィンドウを最前面に持ってくる 
        @param hWnd 操作対象のウィンドウハンドル
        */
        public static void WakeupWindow(IntPtr hWnd)
        {
            //アイコン化されている時はウィンドウを元に戻す
            if (IsIconic(hWnd))
            {
                // The window is restored first because bringing a minimized window forward would
                // leave it minimized.
                ShowWindowAsync(hWnd, SW_RESTORE);
            }

            //ウィンドウを最前面に持ってくる
            SetForegroundWindow(hWnd);
        }

        /** 
        前回起動中のプロセスを取得  
        @returns WakeUp対象となった前回起動中のプロセス
        */
        public static Process GetPreviousProcess()
        {
            Process curProcess = Process.GetCurrentProcess();

            //同じ名前のプロセスをすべて取得する
            Process[] processes = Process.GetProcessesByName(curProcess.ProcessName);

            //自分自身のプロセスIDは無視する
            foreach (Process process in processes)
            {
                // Matching by process name alone could hit an unrelated executable with the same
                // name. Comparing the full module path, ignoring case, avoids that. Reading
                // MainModule can throw for processes this one cannot inspect, so those are passed
                // over.
                try
                {
                    if ((process.Id != curProcess.Id) &&
                        (String.Compare(process.MainModule.FileName,
                        curProcess.MainModule.FileName, true) == 0))
                    {
                        //実行ファイルのパスが同じとき
                        return process;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
