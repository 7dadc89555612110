/*
 * MainWindow sets up the main command list and the settings menu, restores and saves the window
 * position and configuration through XMLAccess, and runs queued FileQueue jobs one after another
 * on a single BackgroundWorker. Jobs enter through AddQueue. doWork pulls them from FileQueue
 * until it gets null, and runWorkerCompleted starts the worker again if more jobs arrived in the
 * meantime. Each job reports through a QueueStatus, which keeps its display data and per-field
 * change flags and passes itself to ReportProgress. progressChanged then calls UpdateControl on
 * the UI thread, which copies only the changed values into the panels that MakeStatusControl
 * built. The error messages shared between the two threads are guarded by a lock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using FiSADAConfig;

namespace FileSADAME {
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Null whenever no background run is active. AddQueue tests it to decide whether to create
        /// a worker, and apart from init only runWorkerCompleted sets it back to null.
        /// </summary>
        protected BackgroundWorker worker;
        /// <summary>
        /// The job most recently taken from FileQueue by doWork. It is written on the worker thread
        /// and holds null once the loop has ended normally.
        /// </summary>
        protected FileQueue execQueue;
        /// <summary>
        /// Collects every non-null QueueStatus returned by Execute. doWork adds to it while locking
        /// the list itself, so any reader needs the same lock to see a consistent list.
        /// </summary>
        protected List<QueueStatus> errorStatus;
        
        public MainWindow() {
            InitializeComponent();
            // init must follow InitializeComponent because it fills MainList and SettingMenu and
            // attaches handlers to controls created from the XAML.
            init();
        }

        private void Window_SourceInitialized(object sender, EventArgs e) {
            // A null placement leaves the window at the position the XAML gives it; restoring here
            // happens before the window is first shown.
            WindowPlacement wp = XMLAccess.LoadWindowPosition();
            if ( wp != null ) {
                wp.SetWindowPosition(this);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The placement and the configuration are written on every close, so settings changed
            // without leaving the settings tab are still saved.
            WindowPlacement wp = new WindowPlacement();
            wp.GetWindowPosition(this);
            XMLAccess.SaveWindowPosition(wp);
            XMLAccess.SaveConfig();
        }
        
        protected void init() {
            worker = null;
            errorStatus = new List<QueueStatus>();

            ExecutableListBoxItem item;
            
            // Three fixed entries are added in this order: home, compress-all and extract-all.
            // Each one wraps a CommandInfo with a display name from the resources and an
            // ActionType.
            CommandInfo homeCmd = new CommandInfo();
            homeCmd.Name = Properties.Resources.HomeString;
            homeCmd.Type = CommandInfo.ActionType.Home;
            item = new ExecutableListBoxItem();
            item.SetExecutableInfo(homeCmd);
            MainList.Items.Add(item);

            CommandInfo aCompCmd = new CommandInfo();
            aCompCmd.Name = Properties.Resources.AllCompressDefault;
            aCompCmd.Type = CommandInfo.ActionType.Compress;
            item = new ExecutableListBoxItem();
            item.SetExecutableInfo(aCompCmd);
            MainList.Items.Add(item);

            CommandInfo aDecCmd = new CommandInfo();
            aDecCmd.Name = Properties.Resources.AllExtractDefault;
            aDecCmd.Type = CommandInfo.ActionType.Extract;
            item = new ExecutableListBoxItem();
            item.SetExecutableInfo(aDecCmd);
            MainList.Items.Add(item);
            
            // The five settings entries are plain TextBlocks with the same padding.
            // loadSettingPage passes the selected TextBlock itself to Config.SetPageBindeing to
            // get the page to show.
            TextBlock textLoad;
            textLoad = new TextBlock();
            textLoad.Text = Properties.Resources.SettingMenuGeneral;
            textLoad.Padding = new Thickness(2, 4, 2, 4);
            SettingMenu.Items.Add(textLoad);
            
            textLoad = new TextBlock();
            textLoad.Text = Properties.Resources.SettingMenuPassword;
            textLoad.Padding = new Thickness(2, 4, 2, 4);
            SettingMenu.Items.Add(textLoad);
            
            textLoad = new TextBlock();
            textLoad.Text = Properties.Resources.SettingMenuCompress;
            textLoad.Padding = new Thickness(2, 4, 2, 4);
            SettingMenu.Items.Add(textLoad);
            
            textLoad = new TextBlock();
            textLoad.Text = Properties.Resources.SettingMenuExtract;
            textLoad.Padding = new Thickness(2, 4, 2, 4);
            SettingMenu.Items.Add(textLoad);

            textLoad = new TextBlock();
            textLoad.Text = Properties.Resources.SettingMenuAbout;
            textLoad.Padding = new Thickness(2, 4, 2, 4);
            SettingMenu.Items.Add(textLoad);
            
            // The handlers are attached last, so no selection event can reach loadSettingPage or
            // save the configuration before LoadConfig has run.
            XMLAccess.LoadConfig();
            
            SettingMenu.SelectionChanged += new SelectionChangedEventHandler(loadSettingPage);
            MainTab.SelectionChanged += new SelectionChangedEventHandler(mainTabSelectionChanged);
        }
        
        protected void loadSettingPage(object sender, SelectionChangedEventArgs e) {
            TextBlock textLoad = SettingMenu.SelectedItem as TextBlock;
            // A null page leaves the frame showing whatever it showed before.
            Page page = FiSADAConfig.Config.SetPageBindeing(textLoad);
            if ( page != null )
                SettingFrame.Content = page;
        }
        protected void mainTabSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // RemovedItems holds the tab being left. Leaving the tab whose header equals the
            // literal compared here saves the configuration, so edits made on that tab are written
            // as soon as the user switches away.
            if ( e.RemovedItems.Count > 0 ) {
                TabItem ti = e.RemovedItems[0] as TabItem;
                if ( ti != null && ti.Header.ToString() == "設定" )
                    XMLAccess.SaveConfig();
            }
        }
        
        /// <summary>
        /// Only one worker exists at a time. A job added while it runs is picked up by the same
        /// loop through FileQueue.GetQueue, or, when the loop has already ended, by the run that
        /// runWorkerCompleted starts again; a new worker starts only after runWorkerCompleted has
        /// cleared the field.
        /// </summary>
        public void AddQueue(FileQueue qu) {
            FileQueue.AddQueue(qu, this);
            
            if ( worker == null ) {
                worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(doWork);
                worker.ProgressChanged += new ProgressChangedEventHandler(progressChanged);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runWorkerCompleted);
                // Progress reporting must be enabled because QueueStatus.Report calls
                // ReportProgress on this worker, and ReportProgress throws otherwise.
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.RunWorkerAsync();
            }
        }
        
        protected void doWork(object sender, DoWorkEventArgs e) {
            try {
                while ( true ) {
                    // A null from GetQueue is the only normal way out of the loop. The worker is
                    // handed to Execute so that the job can report progress through it.
                    execQueue = FileQueue.GetQueue();
                    if ( execQueue == null )
                        break;
                    QueueStatus qs = execQueue.Execute((BackgroundWorker) sender);
                    if ( qs != null ) {
                        lock ( errorStatus ) {
                            errorStatus.Add(qs);
                        }
                    }
                }
            } catch ( Exception e1 ) {
                // An exception from GetQueue or Execute ends the loop but still completes DoWork.
                // runWorkerCompleted then finds any jobs left through HasQueue and starts the
                // worker again.
                MessageBox.Show(e1.Message, "続行不可能なエラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        protected void runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // A job added after the loop found the queue empty runs on the same worker again.
            if ( FileQueue.HasQueue() ) {
                // The same worker can be started again here because it is no longer busy by the
                // time RunWorkerCompleted is raised.
                worker.RunWorkerAsync();
                return;
            }
            // Clearing the field lets the next AddQueue create and start a fresh worker.
            this.worker = null;
        }
        
        protected void progressChanged(object sender, ProgressChangedEventArgs e) {
            // ProgressChanged is raised through the context the worker captured when it started,
            // so UpdateControl changes the controls there. A UserState that is not a QueueStatus
            // is ignored.
            QueueStatus qs = e.UserState as QueueStatus;
            if ( qs != null ) {
                qs.UpdateControl();
            }            
        }
    } // class
    
    
    /// <summary>
    /// Holds one job's progress display. The job side writes values through the setters and methods
    /// below, each of which raises a matching change flag, and UpdateControl applies only the
    /// flagged values. SetWorker and MakeStatusControl must both be called before the first Report
    /// or UpdateControl, because those use the worker and the created controls.
    /// </summary>
    public class QueueStatus {
        protected BackgroundWorker worker;
        // パネルや見本
        protected DockPanel status;
        protected DockPanel icons;
        protected ProgressBar arcFileProgress;
        protected ProgressBar arcProgress;
        protected TextBlock detailText;
        protected TextBlock dirText;
        protected TextBlock arcText;
        protected TextBlock arcFileText;
        protected Button closeButton;
        // データ
        protected string arcType, detail, dirName, arcName, arcFileName;
        /// <summary>
        /// arcPgCount starts at 1 and is shown against arcPgMax. The bar maximum is arcPgMax + 1,
        /// which lets EndClose set the count one past arcPgMax to fill the bar.
        /// </summary>
        protected int arcPgCount, arcPgMax;
        protected double arcFilePgValue;
        // 変更フラグ
        protected bool dirUpdate, detailUpdate, arcUpdate, arcMaxUpdate, arcFilePgUpdate;
        protected bool arcPgUpdate, arcFileUpdate, errorUpdate, endUpdate;
        // エラーキュー
        protected Queue<string> errors;
        /// <summary>
        /// Records that at least one error was added and is never cleared. It decides what EndClose
        /// returns and how UpdateControl and ClickCancel close the panels.
        /// </summary>
        protected bool err;
        
        /// <summary>
        /// Set by ClickCancel. This class only writes it and never reads it.
        /// </summary>
        public bool CancelAll;
        
        protected MainWindow mainWin;

        public QueueStatus() {
            // Setting the names through the properties turns null into "" and raises their change
            // flags, which the lines below clear again. Without that, the first UpdateControl
            // would overwrite the folder name set in MakeStatusControl with an empty string.
            DirName = "";
            ArcName = "";
            ArcFileName = "";
            
            arcPgCount = 1;
            ArcFilePgValue = 0;
            errors = new Queue<string>();
            err = false;
            dirUpdate = false;
            detailUpdate = false;
            arcUpdate = false;
            arcMaxUpdate = false;
            arcFilePgUpdate = false;
            arcPgUpdate = false;
            arcFileUpdate = false;
            errorUpdate = false;
            endUpdate = false;
            CancelAll = false;
            worker = null;
        }

        public void SetWorker(BackgroundWorker wk) {
            worker = wk;
        }
        
        /// <summary>
        /// Builds two DockPanels and appends them to mainWin.StatusStack. icons holds the close
        /// button docked right, the given image docked left, and the folder and detail lines.
        /// status holds the archive and file texts, then both bars, and later the error lines.
        /// dirText shows only the last part of dirnm, so "C:\work\docs" gives "docs".
        /// </summary>
        public void MakeStatusControl(MainWindow mw, Image img, string dirnm) {
            mainWin = mw;
            icons = new DockPanel();
            icons.HorizontalAlignment = HorizontalAlignment.Stretch;
            closeButton = new Button();
            closeButton.Content = App.GetImageResource("cancel", 24, 24);
            closeButton.SetValue(DockPanel.DockProperty, Dock.Right);
            closeButton.Click += new RoutedEventHandler(ClickCancel);
            icons.Children.Add(closeButton);
            img.SetValue(DockPanel.DockProperty, Dock.Left);
            icons.Children.Add(img);
            dirText = new TextBlock();
            dirText.SetValue(DockPanel.DockProperty, Dock.Top);
            dirText.Text = Path.GetFileName(dirnm);
            icons.Children.Add(dirText);
            detailText = new TextBlock();
            detailText.SetValue(DockPanel.DockProperty, Dock.Top);
            icons.Children.Add(detailText);
            
            status = new DockPanel();
            status.HorizontalAlignment = HorizontalAlignment.Stretch;
            arcText = new TextBlock();
            arcText.SetValue(DockPanel.DockProperty, Dock.Top);
            status.Children.Add(arcText);
            arcProgress = new ProgressBar();
            arcProgress.Margin = new Thickness(2);
            arcProgress.SetValue(DockPanel.DockProperty, Dock.Top);
            arcProgress.Minimum = 0;
            arcProgress.Maximum = 100;
            arcProgress.Height = 12;
            arcFileText = new TextBlock();
            arcFileText.SetValue(DockPanel.DockProperty, Dock.Top);
            status.Children.Add(arcFileText);
            arcFileProgress = new ProgressBar();
            arcFileProgress.Margin = new Thickness(2);
            arcFileProgress.SetValue(DockPanel.DockProperty, Dock.Top);
            arcFileProgress.Maximum = 100;
            arcFileProgress.Minimum = 0;
            arcFileProgress.Height = 12;
            
            // Adding the bars here puts both text lines above both bars in the stack.
            status.Children.Add(arcProgress);
            status.Children.Add(arcFileProgress);
            mainWin.StatusStack.Children.Add(icons);
            mainWin.StatusStack.Children.Add(status);
        }
        
        /// <summary>
        /// For example, SetArcMax("Compress", 3) with the starting count of 1 sets the detail to
        /// "Compress 1/3" and flags the bar for a value of 1 and a maximum of 4.
        /// </summary>
        public void SetArcMax(string at, int num) {
            this.arcType = at;
            this.arcMaxUpdate = true;
            this.arcPgMax = num;
            this.arcPgUpdate = true;
            
            this.detailUpdate = true;
            this.detail = string.Format("{0} {1}/{2}", arcType, arcPgCount, arcPgMax);
            Report();
        }
        
        /// <summary>
        /// With arcPgMax at 3, the count moves 1, 2, 3. Once it has reached 3, further calls keep
        /// it there and add the end string to the detail. Every call flags the detail and reports.
        /// </summary>
        public void AddArcCount() {
            if ( arcPgCount < arcPgMax ) {
                this.arcPgUpdate = true;
                this.arcPgCount++;
                this.detail = string.Format("{0} {1}/{2}", arcType, arcPgCount, arcPgMax);
            } else {
                this.detail = string.Format("{0} {1}/{2} {3}", arcType, arcPgCount, arcPgMax, Properties.Resources.EndString);
            }
            this.detailUpdate = true;
            Report();
        }
        
        /// <summary>
        /// The lock is needed because the job adds messages while UpdateControl drains them on the
        /// UI thread. No Report is made here, so the message appears at the next report.
        /// </summary>
        public void AddError(string msg) {
            lock ( errors ) {
                errors.Enqueue(msg);
                this.err = true;
                errorUpdate = true;
            }
        }
        
        /// <summary>
        /// A count of arcPgMax + 1 equals the bar maximum set by SetArcMax, so the bar shows full.
        /// The result is false if any error was added during the job.
        /// </summary>
        public bool EndClose() {
            endUpdate = true;
            arcPgCount = arcPgMax + 1;
            arcPgUpdate = true;
            Report();
            if ( err )
                return false;
            return true;
        }
        
        /// <summary>
        /// Passes this object as UserState with a percentage of 0, and MainWindow.progressChanged
        /// casts it back. Reports are delivered asynchronously, so one UpdateControl may apply
        /// several reports, and a later call may find no flags set.
        /// </summary>
        public void Report() {
            worker.ReportProgress(0, this);
        }
        
        /// <summary>
        /// Each flag is cleared before its value is copied. A value the job sets after that point
        /// is flagged again and applied on a later call.
        /// </summary>
        public void UpdateControl() {
            if ( detailUpdate ) {
                detailUpdate = false;
                detailText.Text = detail;
            }
            if ( dirUpdate ) {
                dirUpdate = false;
                dirText.Text = dirName;
            }
            if ( arcUpdate ) {
                arcUpdate = false;
                arcText.Text = arcName;
            }
            if ( arcFileUpdate ) {
                arcFileUpdate = false;
                arcFileText.Text = arcFileName;
            }
            if ( arcPgUpdate ) {
                arcPgUpdate = false;
                arcProgress.Value = arcPgCount;
            }
            if ( arcMaxUpdate ) {
                arcMaxUpdate = false;
                arcProgress.Maximum = arcPgMax + 1;
            }
            if ( arcFilePgUpdate ) {
                arcFilePgUpdate = false;
                arcFileProgress.Value = arcFilePgValue;
            }
            if ( errorUpdate ) {
                while ( true ) {
                    string msg;
                    lock ( errors ) {
                        if ( errors.Count == 0 ) {
                            // Cleared under the lock, so a later AddError sets it again.
                            errorUpdate = false;
                            break;
                        }
                        msg = errors.Dequeue();
                    }
                    TextBlock tb = new TextBlock();
                    tb.SetValue(DockPanel.DockProperty, Dock.Top);
                    tb.TextWrapping = TextWrapping.Wrap;
                    tb.Text = Properties.Resources.ErrorReport + msg;
                    status.Children.Add(tb);
                }
            }
            if ( endUpdate ) {
                // With errors, the progress lines are removed, the close icon is swapped, and the
                // panels stay so the error lines remain visible. Without errors, both panels are
                // taken off StatusStack at once.
                if ( err ) { // 終わった時にエラーが出てた
                    this.closeButton.Content = App.GetImageResource("close", 24, 24);
                    this.status.Children.Remove(this.arcText);
                    this.status.Children.Remove(this.arcFileText);
                    this.status.Children.Remove(this.arcProgress);
                    this.status.Children.Remove(this.arcFileProgress);
                    this.detailText.Text = string.Format("{0}は終了しましたが、以下のエラーが含まれます。", arcType);
                } else { // 終わった時にエラーが出てない
                    mainWin.StatusStack.Children.Remove(this.status);
                    mainWin.StatusStack.Children.Remove(this.icons);
                }
            }
        }
        
        void ClickCancel(object sender, RoutedEventArgs e) {
            CancelAll = true;
            // The panels are removed immediately only when an error was recorded or no worker was
            // ever set. Otherwise they stay until the end handling in UpdateControl takes them
            // away.
            if ( err || worker == null ) {
                mainWin.StatusStack.Children.Remove(this.status);
                mainWin.StatusStack.Children.Remove(this.icons);
            }
        }
        
        /// <summary>
        /// The name properties are write-only. A flag is raised only when the value actually
        /// changes, so assigning the same value again causes no control update.
        /// </summary>
        public string DirName {
            set {
                if ( dirName != value ) {
                    dirUpdate = true;
                    dirName = value;
                }
            }
        }
        public string ArcName {
            set {
                if ( arcName != value ) {
                    arcUpdate = true;
                    arcName = value;
                }
            }
        }
        public string ArcFileName {
            set {
                if ( arcFileName != value ) {
                    arcFileUpdate = true;
                    arcFileName = value;
                }
            }
        }
        public double ArcFilePgValue {
            set {
                if ( arcFilePgValue != value ) {
                    arcFilePgUpdate = true;
                    arcFilePgValue = value;
                }
            }
        }
    } // class
} // namespace
