/*
 * Starts the app as a single instance and forwards later launches to it. A named mutex decides
 * which process is first. The first process opens an IPC server channel, publishes an AppMessage
 * object, creates the main window and feeds command-line files into the view model. Any later
 * process connects to that object, passes its arguments and shuts down. The first process then
 * handles them on the UI thread in OnAdditionalLaunch, according to the mode it was itself started
 * in. The static getters create shared engine and language objects on first use and reuse them
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media.Effects;

namespace PictureControlUtility2
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /* シングルプロセス */
        public const string DragDropTempFolderName = "pcu_drag_out_temp";
        /// <summary>
        /// Named, machine-wide mutex that is not owned when created; whichever process first
        /// acquires it in Application_Startup becomes the running instance.
        /// </summary>
        private Mutex AppMutex = new Mutex(false, "PictureControlUtility2");
        /// <summary>
        /// Mode of the first launch ("" or "CCP2"), set once at startup and read by
        /// OnAdditionalLaunch to decide how to treat later launches.
        /// </summary>
        private static string MyLaunchedMode;
        /// <summary>
        /// Set only in the first process; FilePathProcess and OnAdditionalLaunch read its
        /// DataContext and window state.
        /// </summary>
        public static MainWindow AppMainWindow { set; get; }

        // --------------------------------------------------------------------------------
        // メソッド        : GetDotNetRomeControl
        // 引数           : なし。
        // 戻り値         : static CdotNetRomeControl dotNetRomeControl を返します。
        // 説明           : DotNetRomeControlオブジェクトを確保し返します。
        // --------------------------------------------------------------------------------

        private static pcu.CdotNetRomeControl dotNetRomeControl = null;
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards; it is a
        /// separate object from the one GetDotNetRomeControl2 returns.
        /// </summary>
        public static pcu.CdotNetRomeControl GetDotNetRomeControl()
        {
            if (dotNetRomeControl == null)
            {
                DebugLog.WriteLine("First loading PCEngine.");
                dotNetRomeControl = new pcu.CdotNetRomeControl();
                DebugLog.WriteLine("Loading done.");
            }

            return dotNetRomeControl;
        }

        // --------------------------------------------------------------------------------
        // メソッド        : GetDotNetRomeControl2
        // 引数           : なし。
        // 戻り値         : static CdotNetRomeControl dotNetRomeControl2 を返します。
        // 説明           : DotNetRomeControlオブジェクトを確保し返します。
        //                  (dotNetRomeControlとは異なるDotNetRomeControlオブジェクト)
        // --------------------------------------------------------------------------------

        private static pcu.CdotNetRomeControl dotNetRomeControl2 = null;
        /// <summary>
        /// Holds a second, independent instance so two callers can each use their own object
        /// instead of sharing dotNetRomeControl.
        /// </summary>
        public static pcu.CdotNetRomeControl GetDotNetRomeControl2()
        {
            if (dotNetRomeControl2 == null)
            {
                DebugLog.WriteLine("First loading PCEngine.");
                dotNetRomeControl2 = new pcu.CdotNetRomeControl();
                DebugLog.WriteLine("Loading done.");
            }

            return dotNetRomeControl2;
        }


        private static pculang.PCULanguage langDll = null;

        // --------------------------------------------------------------------------------
        // メソッド        : GetLang
        // 引数           : なし。
        // 戻り値         : static pculang.PCULanguage language を返します。
        // 説明           : pculang.PCULanguage Dllオブジェクトを確保し返します。
        // --------------------------------------------------------------------------------
        private static List<string> productlist;
        public static List<string> GetProductListString()
        {
            // ToList returns a new list, so callers can change their copy without touching the
            // cached productlist.
            return productlist.ToList();
        }

        /// <summary>
        /// Built on the first call; productlist is filled only here, and only when pl.nlf loads at
        /// least one string.
        /// </summary>
        public static pculang.PCULanguage GetLang()
        {
            if (langDll == null)
            {
                DebugLog.WriteLine("First loading Language.");
                string lang_id = "";
                // 言語取得
                try
                {
                    // A missing key makes rkey null and the call below throw; the empty catch then
                    // leaves lang_id as "", and a missing value also gives "".
                    RegistryKey rkey = Registry.LocalMachine.OpenSubKey(
                       @"SOFTWARE\Bellerio\Picture Control Utility 2");
                    lang_id = (string)rkey.GetValue("Language") ?? "";
                }
                catch (Exception)
                { }

                // 言語ロード
                langDll = new pculang.PCULanguage();
                if (langDll.LoadLocalizeStrings("pl.nlf",lang_id) >0 )
                {
                    productlist = new List<string>();
                    // NCP_PC_PRODUCT_NAME
                    int pc_p_i = 1;
                    // Reads keys IDE_PCU_P_00001, IDE_PCU_P_00002 and so on until a lookup returns
                    // text containing "not found"; if 00003 is the first missing key, the list
                    // holds two names.
                    while (true)
                    {
                        string t = string.Format("IDE_PCU_P_{0:00000}", pc_p_i);
                        string v = langDll.GetLocalizedString(t);
                        if(v.Contains("not found"))
                        {
                            break;
                        }
                        
                        productlist.Add(v);
                        pc_p_i++;
                    }
                }
                // The product names are read before this second file is loaded into the same
                // object.
                langDll.LoadLocalizeStrings("PCU2.nlf",lang_id);

                DebugLog.WriteLine("Loading done.");
            }
            return langDll;
        }

        // To hide main window when started as CCP2
        private void AnalyzeStartupArgument(string[] args, ref string launchMode, ref bool visibility)
        {
            // Only the first argument is checked; for example "/CCP2:hide" gives Substring(6) =
            // "hide", which upper-cases to HIDE and sets hidden CCP2 mode. Any other suffix leaves
            // both ref values unchanged.
            if (args.Length > 0 && args[0].StartsWith("/CCP2:"))
            {
                string mode = args[0].Substring(6);

                if (mode.ToUpper() == "HIDE")
                {
                    visibility = false;
                    launchMode = "CCP2";
                }
                else if (mode.ToUpper() == "SHOW")
                {
                    visibility = true;
                    launchMode = "CCP2";
                }
            }
        }

        // --------------------------------------------------------------------------------
        // メソッド        : Application_Startup
        // 引数           : なし
        // 戻り値         : なし
        // 説明           : アプリケーションの起動時に呼ばれる
        // --------------------------------------------------------------------------------
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            using (var ps = Process.GetCurrentProcess())
            {
                DebugLog.WriteLine("*** PictureControlUtility2.exe Start ***");
                DebugLog.WriteLine("ProcessID = {0}", ps.Id);

                // To check launched mode
                string launchMode = "";

                // Add below variable for hiding window when launched by CCP2
                bool launchVisiblityCCP2 = true;

                // With no /CCP2: switch, launchMode stays "" and the window stays visible.
                AnalyzeStartupArgument(e.Args, ref launchMode, ref launchVisiblityCCP2); // To hide window when start as CCP2

                MyLaunchedMode = launchMode; // Assign launched mode

                // 二重起動の確認
                if (this.AppMutex.WaitOne(0, false))
                {
                    // WaitOne(0) returned at once with ownership, so this process is the single
                    // running instance.
                    DebugLog.WriteLine("No other Process exists.");

                    // メッセージを受け取るため、IPCサーバー・チャネルを作成します。
                    // Channels">Channelのインスタンスは同じアプリケーションドメインの中で一回しか作成できない仕様なので、
                    //  Windowの作成よりも前に作成する。
                    IDictionary channelProperties = new Hashtable();
                    channelProperties["portName"] = "PictureControlUtility2";
                    // exclusiveAddressUse stops another channel from opening the same port, and
                    // authorizedGroup limits access to the current Windows account.
                    channelProperties["exclusiveAddressUse"] = true;
                    using (var identity = WindowsIdentity.GetCurrent())
                    {
                        channelProperties["authorizedGroup"] = identity.Name;
                    }
                    var serverProvider = new BinaryServerFormatterSinkProvider();
                    // Low filter level restricts which types the binary formatter will deserialize
                    // from incoming calls.
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                    var channel = new IpcServerChannel(channelProperties, serverProvider);
                    // The channel must exist before any window is created, because a domain can
                    // create it only once (see above); true asks the channel to apply security.
                    ChannelServices.RegisterChannel(channel, true);


                    //　メッセージを受け取るためのオブジェクトを作成する
                    AppMessage message = new AppMessage();
                    //  云わばメッセージの通知を受ける受信者に対する振り分けを登録している処理。
                    //  受信者がいっぱいいるので、インスタンスを指定して、受け取ったデータをどう扱うのか登録しておく。
                    message.Handler += (args) =>
                    {
                        // Remote calls reach this handler through AppMessage.RaiseHandler, which
                        // has already moved them onto the UI thread.
                        this.OnAdditionalLaunch(args);
                    };
                    //  リモートオブジェクトとして、
                    RemotingServices.Marshal(message, "Message");

                    //新しくMainWindowを作成する
                    AppMainWindow = new MainWindow();

                    // The /CCP2: switch is not a file.
                    FilePathProcess(e.Args.Skip(launchMode == "" ? 0 : 1).ToArray());

                    DebugLog.WriteLine("Main Window object created.");

                    // To run PCU2 as hidden mode when start as CCP2
                    switch (launchMode)
                    {
                        case "":
                            // A plain launch always shows the window; a CCP2 launch shows it only
                            // for /CCP2:SHOW.
                            DebugLog.WriteLine("Mainwindow offered to be displayed with Normal Mode.");
                            AppMainWindow.Show();
                            break;
                        case "CCP2":
                            if (launchVisiblityCCP2 == true)
                            {
                                DebugLog.WriteLine("Mainwindow offered to be displayed with CCP2 Mode.");
                                AppMainWindow.Show();
                            }
                            else if (launchVisiblityCCP2 == false)
                            {
                                // The window exists but is not shown, so a later launch can still
                                // show it through OnAdditionalLaunch.
                                DebugLog.WriteLine("Mainwindow offered to start in Invisible Mode.");
                            }
                            break;
                    }
                }
                else
                {
                    // The mutex is held elsewhere, so this process only forwards its arguments.
                    DebugLog.WriteLine("Already Process exists. Creating Ipc client.");
                    var channel = new IpcClientChannel();
                    ChannelServices.RegisterChannel(channel, true);

                    // Returns a proxy; RaiseHandler runs in the first process, where the call only
                    // queues work on that process's dispatcher.
                    AppMessage message = RemotingServices.Connect(typeof (AppMessage),
                        "ipc://PictureControlUtility2/Message") as AppMessage;
                    message.RaiseHandler(e.Args);

                    DebugLog.WriteLine("Shutdown. ProcessID = {0}", ps.Id);
                    // The mutex was never acquired here, so nothing needs releasing before exit.
                    Shutdown();
                }
            }
        }

        /// <summary>
        /// Sorts paths by existence and extension, then imports picture-control files and queues
        /// one NEF image for loading.
        /// </summary>
        private void FilePathProcess(string[] args)
        {
            // Both error flags are reset first, so each call reports only its own errors.
            var context = AppMainWindow.DataContext as PCUViewModel;
            // エラー通知を初期化
            //　Model側もInitializeしてるので越権行為かもしれない・・・。
            context.Properties.IsInvalidExtensionImageFile = false;
            context.Properties.IsInvalidImageFilePath = false;

            if (args.Length > 0)
            {
                var imparr = new List<string>();
                var impnef = new List<string>();

                foreach (string s in args)
                {
                    // A directory or missing path ends the loop, so paths after it are ignored,
                    // but files collected before it are still used.
                    if (Directory.Exists(s))
                    {
                        // Drag & Dropで複数のファイルが選択された場合など？
                        break;
                    }
                    var exists = File.Exists(s);
                    if (exists == false)
                    {
                        // エラー通知を表示
                        context.Properties.IsInvalidImageFilePath = true;
                        break;
                    }
                    else
                    {
                        switch(Path.GetExtension(s).ToUpper())
                        {
                            case ".NCP":
                            case ".NP2":
                                imparr.Add(s);
                                break;
                            case  ".NEF":
                                impnef.Add(s);
                                break;
                            default:
                                // An unsupported extension sets the flag but does not stop the
                                // loop; for example [a.NCP, b.txt, c.nef] imports a.NCP, loads
                                // c.nef and reports the extension error.
                                context.Properties.IsInvalidExtensionImageFile = true;
                                break;
                        }
                        
                    }
                }

                if (imparr.Count > 0)
                {
                    // PCUの起動引数に *.NCP が与えられるとImportされる仕様。
                    if(context.ImportFile.CanExecute(imparr))
                    {
                        // All .NCP and .NP2 paths are passed in one call.
                        context.ImportFile.Execute(imparr);
                    }
                    else
                    {
                        // ImportFileがExecute不可能なタイミングであれば、/文字列変数に保持。
                        context.Properties.PicconFilePathList = imparr;
                    }
                }
                if(impnef.Count>0)
                {
                    // Set before LoadingImageFilePath, which holds only impnef[0], even when
                    // several NEF files were given.
                    context.Properties.NeedsRecoverPreviewAdjustment = false;

                    //Loads only first *.nef
                    context.Properties.LoadingImageFilePath = impnef[0];
                }
            }
        }

        /// <summary>
        /// Runs in the first process for each later launch. A plain follow-up launch in normal mode
        /// brings the window forward and processes files; a CCP2 follow-up is ignored. In CCP2 mode
        /// a plain launch only brings the window forward, and a CCP2 launch shows or hides it.
        /// </summary>
        private void OnAdditionalLaunch(string[] args)
        {
            string launchCmd = string.Empty;
            bool launchVisibility = false;

            AnalyzeStartupArgument(args, ref launchCmd, ref launchVisibility);

            switch (MyLaunchedMode)
            {
                case "":
                    {
                        switch (launchCmd)
                        {
                            case "":
                                {
                                    ShowWindowTopMost();
                                    // Args are passed without skipping, because launchCmd "" means
                                    // no /CCP2: switch is present.
                                    FilePathProcess(args);

                                    // 新規ドラッグ入稿だと「最適化レビュー」押下時に異常終了するケースがあるので入稿時に「レビュー画像」を読み込む対応
                                    var preferenceManager = new PreferenceManager();
                                    // Loads preview image info right after the drop, so pressing
                                    // the optimized review later does not hit the abnormal exit
                                    // described above.
                                    preferenceManager.GetLoadingImageInfo(AppMainWindow.DataContext as PCUViewModel ,false);
                                }
                                break;
                            case "CCP2":
                                break;
                        }
                    }
                    break;
                case "CCP2":
                    {
                        switch (launchCmd)
                        {
                            case "":
                                {
                                    // Files in args are not processed in this mode.
                                    ShowWindowTopMost();
                                }
                                break;
                            case "CCP2":
                                {
                                    if (launchVisibility == true)
                                    {
                                        AppMainWindow.Show();
                                    }
                                    else if (launchVisibility == false)
                                    {
                                        AppMainWindow.Hide();
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Acts on the last window in the Windows collection, not necessarily AppMainWindow.
        /// </summary>
        private void ShowWindowTopMost()
        {
            if (App.Current.Windows.Count > 0)
            {
                var window = App.Current.Windows[(App.Current.Windows.Count - 1)];
                // Setting Topmost and then clearing it raises the window above other applications
                // without leaving it pinned there.
                window.Topmost = true;
                window.Activate();
                window.Topmost = false;
            }
        }

        /// <summary>
        /// Published by the first process and reached by later ones through an IPC proxy, so its
        /// methods run in the first process.
        /// </summary>
        class AppMessage : MarshalByRefObject
        {
            public AppHandler Handler;

            public void RaiseHandler(string[] args)
            {
                // The remoting call arrives on a channel thread, so BeginInvoke queues the handler
                // on the UI dispatcher and returns without waiting for it.
                Application.Current.Dispatcher.BeginInvoke(this.Handler, new object[] { args });
            }

            public override object InitializeLifetimeService()
            {
                // A null lease never expires, so the published object stays reachable for the
                // whole life of the process.
                return null;
            }
        }

        delegate void AppHandler(string[] args);
    }
}
