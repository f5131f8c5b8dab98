/*
 * Holds the observable state behind the main picture-control editing window. This covers the
 * preview layout and compare target, zoom flags, the original and adjusted images, loading and
 * rendering progress, the selected control and camera model, panel expansion, and the list of
 * removable camera drives. Most setters store a backing field and call RaisePropertyChanged only
 * when the value really differs. Several setters also raise the names of derived read-only
 * properties so that bindings recompute them; for example, PreviewMode drives the grid placement
 * values and the radio-style mode flags. The constructor creates the parameter, preference and
 * anchor-manager objects before calling Initialize, which writes into PreviewAdjustment and so
 * needs it to exist. UserProductListForSelect and RemovableDeviceList compute a new list on every
 * read, and PreviewAdjustment notifications are raised while paLockObject is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices; // DllImport:WinAPIの宣言で使用

using System.Windows;
using System.Windows.Interop;       // HwndSourceHookの宣言で使用
using System.Windows.Input;         // ICommandの宣言で使用
using System.Windows.Shell;         // WindowChromeの宣言で使用
using System.ComponentModel;        // ListSortDirectionの宣言で使用
using System.IO;                    // ファイルパスからのファイル存在確認で使用

using PictureControlUtility2.View;
using System.Windows.Media.Imaging; // BitmapSource

namespace PictureControlUtility2
{
    /// <summary>
    /// PCUViewModelのプロパティを格納するためのクラスです。
    /// </summary>
    internal class PCUViewModel_Properties : PropertyBase
    {
        /// <summary>
        /// ガイドモードの管理プロパティです。true：モード切替中です。
        /// </summary>
        private bool _isGuideMode = false;

        
        /// <summary>
        /// プレビュー表示モードの変更プロパティです。
        /// </summary>
        private MainWindowPreviewPanel.PreviewMode _previewMode = MainWindowPreviewPanel.PreviewMode.Single;

        /// <summary>
        /// ２分割プレビュー時の比較対象プロパティです。
        /// </summary>
        private MainWindowPreviewPanel.CompareTarget _previewDoubledModeCompareTarget = MainWindowPreviewPanel.CompareTarget.BeforeAdjust;

        /// <summary>
        /// Fullscreenモードの変更プロパティです。
        /// </summary>
        private bool _fullscreenMode = false;

        /// <summary>
        /// ヒストグラム表示状態の変更プロパティです。
        /// </summary>
        private bool _isHistogramVisible = false;

        /// <summary>
        /// ヒストグラムの表示モード変更プロパティです。
        /// </summary>
        private HistogramView.HistogramDisplayMode _histogramDispMode;

        /// <summary>
        /// Shareコントロールの表示状態の変更プロパティです。
        /// </summary>
        private bool _isShareVisible = false;

        /// <summary>
        /// マウス座標(画像上)の変更プロパティです。
        /// </summary>
        private Nullable<Point> _mousePointOnImage = null;

        /// <summary>
        /// Pickerで読み取ったピクセルデータの変更プロパティです。
        /// </summary>
        private pcu.MANAGED_PIXEL_DATA _pixelData = null;


        /// <summary>
        /// ピクセルデータ取得モード
        /// </summary>
        public enum PickerMode
        {
            None,       // ピックアップしていない
            BlackPoint, // 黒つぶれ確認ピックアップ
            WhitePoint  // 白飛び確認ピックアップ
        }


        /// <summary>
        /// ピクセルデータ情報取得モードの変更プロパティです。
        /// </summary>
        private PickerMode _pickerStatus = PickerMode.None;


        /// <summary>
        /// Previe用の画像調整を取る管理プロパティです。
        /// </summary>
        private bool _applyPreview = false;

        /// <summary>
        /// 元画像のBitmapSourceの変更プロパティです。
        /// </summary>
        private BitmapSource _originalImage = null;

        /// <summary>
        /// プレビュー画像の表示領域(View上)の変更プロパティです。
        /// </summary>
        private Rect _previewImageSize = new Rect(0, 0, 200, 200);

        /// <summary>
        /// モニターのカラープロファイルのファイルパスの変更プロパティです。
        /// </summary>
        private string _monitorColorProfilePath = null;


        # region "選択中のピクチャーコントロール情報"

        /// <summary>
        /// 選択中のクリエイティブピクチャーコントロールIDのリストの変更プロパティです。
        /// </summary>
        private List<int> _selectedPictureControlIDList = new List<int>();

        /// <summary>
        /// 選択中のクリエイティブピクチャーコントロール(文字列)が複数選択可能かどうかを示します。
        /// </summary>
        public bool _isTextMultiSelectionEnabled = true;


        /// <summary>
        /// 編集中のピクチャーコントロールの管理IDのプロパティです。
        /// -1クリエイティブ以外のピクチャーコントロール
        /// 記録したカスタムピクチャーコントロールのID
        /// </summary>
        private int _currentPictureControlID = -1; // 初期値は-1で

        # endregion

        # region "プレビュー調整が施されたBitmapSource情報"

        /// <summary>
        /// プレビュー調整が施された画像のBitmapSourceのプロパティです。
        /// </summary>
        private BitmapSource _adjustedImage = null;

        /// <summary>
        /// ピクチャーコントロール調整後の画像プレビュー表示領域(View上)の変更プロパティです。
        /// </summary>
        private Size _adjustedImagePreviewSize = new Size(0, 0);

        /// <summary>
        /// 横方向に対して、プレビュー領域における画像の中心点の位置の変更プロパティです。0.0 ~ 1.0
        /// </summary>
        private Point _imageCenterRatio = new Point(0, 0);

        # endregion

        # region "画像ファイル読み込み情報"

        /// <summary>
        /// 画像ファイルのファイルパスを管理する入出力用プロパティです。
        /// </summary>
        private string _imageFilePath = null;

        /// <summary>
        /// 画像ファイルが読み込まれたか判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isLoadedFirstImageFile = false;


        /// <summary>
        /// dppに選択された画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isDisplayingLoadImageError = false;


        /// <summary>
        /// 開いた画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isInvalidExtensionImageFile = false;


        /// <summary>
        /// LoadStaructureで読み込み時の画像ファイルのファイルパスを管理する入出力用プロパティです。
        /// </summary>
        private string _loadingImageFilePath = null;


        /// <summary>
        /// LoadStaructureで読み込み時の画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isInvalidImageFilePath = false;


        /// <summary>
        /// LoadStaructure時の.ini保存情報を復元するかを管理プロパティです。
        /// </summary>
        private bool _needsRecoverPreviewAdjustment = false;


        /// <summary>
        /// 起動引数の.ini/.uppを判定する場合のファイルパスです。
        /// </summary>
        private string _loadingCustomCurveFilePath = null;

        # endregion

        # region "画像ファイル読み込み状態情報"

        /// <summary>
        /// ワーキング画像ファイル(LogLinearTIFF)の読み込み状態を判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isLoadingImage = false;


        /// <summary>
        /// 元画像をレンダリングしているかを判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isRendering_OriginalImage = false;


        /// <summary>
        /// 元画像のレンダリングの進捗状況の変更プロパティです。
        /// </summary>
        private int _loadingProgress = 0;


        /// <summary>
        /// レンダリングの進捗状況の管理プロパティです。
        /// </summary>
        private int _renderingProgress_OriginalImage = 0;


        /// <summary>
        /// D2Xモードでの画像読み込みを行っているかを管理プロパティです。
        /// </summary>
        private bool _isD2XModeCameraImage = false;

        # endregion

        # region "編集画像処理状態情報"

        /// <summary>
        /// 調整状態の高速化のために.ini保存先ディレクトリ名含めたファイルパスを保持する入出力ディクショナリです。
        /// </summary>
        private List<string> _picconFilePathList = null;


        /// <summary>
        /// カスタムトーンカーブ.iniの編集中かを判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isEditingCustomCurve = false;


        /// <summary>
        /// 編集画像をレンダリング中かを判定するフラグの管理用プロパティです。
        /// </summary>
        private bool _isRendering_AdjustedImage = false;


        /// <summary>
        /// 編集画像のレンダリングの進捗状況の管理プロパティです。
        /// </summary>
        private int _renderingProgress_AdjustedImage = 0;

        # endregion

        # region "ピクチャーコントロール情報"

        /// <summary>
        /// ピクチャーコントロールデータのリストの変更プロパティです。
        /// </summary>
        private List<PictureControlParameters> _picconList = null;

        /// <summary>
        /// ピクチャーコントロール表示用(View)のコレクションの変更プロパティです。
        /// </summary>
        private List<PicConItemPanel> _picconViewList = null;


        /// <summary>
        /// 編集中のピクチャーコントロールデータの変更プロパティです。
        /// </summary>
        private PictureControlParameters _picconParameters;

        /// <summary>
        /// 編集中のピクチャーコントロールのVersion変更プロパティです。
        /// </summary>
        private int _currentPicConVersion = 0;

        /// <summary>
        /// 編集中のデバイス情報(選択ピクチャーコントロールのバージョン状態)の変更プロパティです。
        /// 機種変更UIの表示制御で使用します。
        /// </summary>
        private ProductInfo _currentProduct = null;

        /// <summary>
        /// 機種変更UIの前回の選択機種(ユーザー登録機種)のバージョン状態の変更プロパティです。
        /// </summary>
        private ProductInfo _previousProduct = null;

        # endregion

        # region "プレビュー調整情報"

        /// <summary>
        /// プレビュー調整用のパラメーターの変更プロパティです。
        /// </summary>
        private PreviewAdjustmentParameters _previewAdjustment = null;

        /// <summary>
        /// ピクチャーコントロール調整の表示モード(ピクコン/カーブ)の変更プロパティです。
        /// </summary>
        private DisplayMode _picconDisplayMode;

        # endregion

        # region "ピクチャーコントロールリスト表示情報"

        /// <summary>
        /// ピクチャーコントロールのリスト表示モード(リスト/カテゴリ別)の変更プロパティです。
        /// </summary>
        private string _picconSortKey;

        /// <summary>
        /// ピクチャーコントロールのリスト表示のソート方向(昇順/降順)の変更プロパティです。
        /// </summary>
        private ListSortDirection _picconSortDirection = ListSortDirection.Ascending;

        # endregion

        # region "ヒストグラム表示情報"

        /// <summary>
        /// プレビュー画像から取得したアプリケーション独自フォーマットのヒストグラムデータの変更プロパティです。
        /// </summary>
        private pcu.MANAGED_HISTOGRAM_DATA _histogramData = null;


        /// <summary>
        /// ヒストグラムビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        private bool _isHistogramExpanded = true;


        /// <summary>
        /// 調整ビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        private bool _isAdjustmentExpanded = true;


        /// <summary>
        /// トーンカーブビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        private bool _isToneCurveExpanded = true;


        /// <summary>
        /// シェアビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        private bool _isShareExpanded = true;

        # endregion


        # region "ライブラリ情報"

        /// <summary>
        /// 機種一覧情報のリストの変更プロパティです。
        /// </summary>
        private List<ProductInfo> _allProductList = null;


        /// <summary>
        /// ユーザー選択の機種情報の表示用のリストの変更プロパティです。
        /// </summary>
        public List<ProductInfo> UserProductListForSelect
        {
            // Builds a new list on every read, so each caller or binding gets its own instance,
            // and edits to it never reach UserProductList. The UserProductList setter raises this
            // name so the combo box reads it again. The result always ends with two entries that
            // are not real products. Example: two registered products give four entries, and no
            // registered product gives three (placeholder, separator, add item).
            get
            {
                //最初は今までのValueでコンボボックスを構築します。
                List<ProductInfo> userProductListForSelect = new List<ProductInfo>();

                // A null list and an empty list are handled alike: both produce a single
                // placeholder entry, so the combo box never opens with the separator as its first
                // item.
                if (this.UserProductList == null ||
                     this.UserProductList.Count == 0)
                {
                    // The placeholder has an empty ProductType and PicconVersion 2. The
                    // CurrentProduct setter also falls back to version 2 when given null, so
                    // choosing this entry ends with the same edited version as having no product.
                    ProductInfo noSelection = new ProductInfo();
                    noSelection.ProductType = "";
                    noSelection.ProductName = App.GetLang().GetLocalizedString("IDS_PCU_PRODUCTSELECT_NO_SELECTION");
                    noSelection.PicconVersion = 2;
                    userProductListForSelect.Add(noSelection);
                }
                else
                {
                    // ToList copies the sequence into a new List, so the two entries appended
                    // below never grow UserProductList itself. The ProductInfo elements are the
                    // same objects, not copies, so changing one through this list changes it in
                    // UserProductList too.
                    userProductListForSelect = this.UserProductList.ToList();
                }


                // Productリストへの直接追加は不具合がでる可能性がある
                ProductInfo updSeparator = new ProductInfo();
                // Only ProductName is set, to an empty string, so the separator shows as a blank
                // row. Every other field keeps the ProductInfo defaults, so selection-handling
                // code has to recognise this entry and not treat it as a product.
                updSeparator.ProductName = "";
                userProductListForSelect.Add(updSeparator);

                // The add-to-list entry carries localized text and is always appended last. A
                // selected index equal to Count - 1 therefore always points at it, and Count - 2
                // at the separator.
                ProductInfo updateText = new ProductInfo();
                updateText.ProductName = App.GetLang().GetLocalizedString("IDS_PCU_PRODUCTSELECT_ADD_LIST");
                userProductListForSelect.Add(updateText);

                return userProductListForSelect;
            }
        }

        /// <summary>
        /// ユーザー選択の機種情報の表示用のリストの変更プロパティです。
        /// </summary>
        private List<ProductInfo> _userProductList = null;


        /// <summary>
        /// アプリケーション設定情報の変更プロパティです。
        /// </summary>
        PreferenceData _preferences = null;


        /// <summary>
        /// ガンマ調整最大値点 と ハイライト回復調整点 との競合状態を管理するプロパティです。
        /// </summary>
        private AnchorPointChangeRequestManager _anchorPointChangeRequestMgr = null;

        # endregion

        # region "リムーバルデバイス情報"

        /// <summary>
        /// ディスク情報を取得するWinAPIです。
        /// </summary>
        /// <param name="pszPath"></param>
        /// <param name="dwFileAttributes"></param>
        /// <param name="psfi"></param>
        /// <param name="cbSizeFileInfo"></param>
        /// <param name="uFlags"></param>
        /// <returns></returns>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbSizeFileInfo,
            uint uFlags
        );

        /// <summary>
        /// SHGetFileInfohの戻り値の構造体です。
        /// </summary>
        public struct SHFILEINFO
        {
            /// <summary>
            /// SHGetFileInfohの戻り値の構造体の変数です。
            /// </summary>
            public IntPtr hIcon;

            /// <summary>
            /// SHGetFileInfohの戻り値の構造体の変数です。
            /// </summary>
            public int iIcon;

            /// <summary>
            /// SHGetFileInfohの戻り値の構造体の変数です。
            /// </summary>
            public uint dwAttributes;

            /// <summary>
            /// SHGetFileInfohの戻り値の構造体の変数です。
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            /// <summary>
            /// SHGetFileInfohの戻り値の構造体の変数です。
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
        /// <summary>
        /// ファイルやフォルダのディスプレイ名を要求します。
        /// </summary>
        public const uint SHGFI_DISPLAYNAME = 0x000000200;

        /// <summary>
        /// リムーバルデバイス情報のプロパティです。
        /// </summary>
        public List<RemovableDeviceInfo> RemovableDeviceList
        {
            // Each read enumerates every logical drive, calls shell32 once per drive and probes
            // the file system of ready removable drives. Binding to this property repeats all of
            // that I/O on every read, and the list returned is new each time.
            get
            {
                List<RemovableDeviceInfo> _removableDeviceList = new List<RemovableDeviceInfo>();
                _removableDeviceList.Clear();

                // ディスクに関する情報
                SHFILEINFO shinfo = new SHFILEINFO();
                // GetLogicalDrives returns root names such as E:\. The first character gives the
                // drive letter. RootDirectory already ends with the separator, so appending "DCIM"
                // produces E:\DCIM without adding a backslash.
                string[] drivenames = System.IO.Directory.GetLogicalDrives();

                int device_number = 0;

                foreach (string drivename in drivenames)
                {
                    // The display name is requested for every drive, including A:, B: and drives
                    // rejected later. It is written into the one shinfo value that all iterations
                    // share, and only a drive that passes every check copies it out.
                    // cbSizeFileInfo is the marshalled size of SHFILEINFO, whose two ByValTStr
                    // fields are fixed at 260 and 80 characters.
                    SHGetFileInfo(drivename, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_DISPLAYNAME);
                    var driveinfo = new DriveInfo(drivename);

                    // The first character is upper-cased, so a lower-case root such as e:\ still
                    // yields "E". That letter is both the key for the A/B filter below and the
                    // value stored in dev.drive.
                    string drivesym = drivename.Substring(0, 1).ToUpper();

                    // Ａ：ドライブ、Ｂ：ドライブ以外
                    if (drivesym.CompareTo("A") != 0 && drivesym.CompareTo("B") != 0)   // A:ドライブ/B:ドライブを除く
                    {
                        // The && chain stops at the first false test, so IsReady is checked before
                        // the drive type and the two file-system probes. A drive is kept only if
                        // it is ready, reports DriveType.Removable, and has both a DCIM folder and
                        // a marker file with the fixed name shown here at its root. A removable
                        // drive missing either one is skipped.
                        if (driveinfo.IsReady &&                                // ドライブの準備ができているか
                            driveinfo.DriveType == DriveType.Removable &&      // ドライブの種類がリムーバブル
                            Directory.Exists(driveinfo.RootDirectory + "DCIM") &&    // ルートディレクトリにDCIMフォルダ存在確認
                            File.Exists(driveinfo.RootDirectory + "BELLERIO001.DSC"))   // ルートディレクトリにNIKON001.DSC存在確認
                        {
                            var dev = new RemovableDeviceInfo();

                            // name holds the shell display name fetched for this drive just above,
                            // while drive holds only the upper-cased letter, with no colon or
                            // backslash.
                            dev.name = shinfo.szDisplayName;
                            dev.drive = drivesym;

                            // device_number always equals the list's current Count, so Insert at
                            // that index appends. Entries keep the order in which GetLogicalDrives
                            // returned the drives.
                            _removableDeviceList.Insert(device_number, dev);
                            device_number++;
                        }
                    }
                }
                // When no drive qualifies, an empty list is returned rather than null, so callers
                // can enumerate the result without a null check.
                return _removableDeviceList;
            }
        }

        # endregion

        # region "GetPicconList情報"

        /// <summary>
        /// プレビュー調整パラメーターの変更通知を排他制御するためのオブジェクトです。
        /// </summary>
        public volatile object paLockObject = new Object();

        # endregion


        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PCUViewModel_Properties()
        {
            // Each object is assigned through its property setter. Because every backing field
            // starts null and a new instance differs from null, every one is stored, so none of
            // these five properties is null when construction finishes.
            this.PictureControlParameters = new PictureControlParameters();
            this.PictureControlList = new List<PictureControlParameters>();

            // PreviewAdjustment must exist before Initialize runs, because Initialize writes
            // PreviewZoomRatio and PreviewRotationDegree on it. Moving this assignment below that
            // call would dereference null. Its setter also reads SuppressEvent on the new instance
            // to decide whether to notify.
            this.PreviewAdjustment = new PreviewAdjustmentParameters();

            this.Preferences = new PreferenceData();

            this.AnchorPointChangeRequestMgr = new AnchorPointChangeRequestManager();

            // Initialize runs last so it acts on the objects created above. It is public, so later
            // calls can reset the preview flags, zoom and rotation without recreating the objects.
            this.Initialize();
        }
        #endregion


        #region プロパティ

        /// <summary>
        /// ガイドモードの管理プロパティです。true：モード切替中です。
        /// </summary>
        public bool IsGuideMode
        {
            get
            {
                return _isGuideMode;
            }
            // Raises IsGuideMode only when the flag really flips, so assigning the current value
            // again produces no notification.
            set
            {
                if (_isGuideMode != value) {
                    _isGuideMode = value;
                    RaisePropertyChanged("IsGuideMode");
                }
            }
        }

        /// <summary>
        /// プレビュー表示モードの変更プロパティです。
        /// </summary>
        public MainWindowPreviewPanel.PreviewMode PreviewMode
        {
            get
            {
                return this._previewMode;
            }
            // After storing the mode, the setter raises every name derived from it:
            // OriginalImageVisibility, the four grid placement values and the three mode flags, so
            // a view bound to any of them updates together. Any new property computed from
            // PreviewMode must be added to this list, or its bindings stay stale.
            set
            {
                // Assigning the mode already held returns before anything is stored or raised, so
                // the mode flags' setters can write here without causing extra notifications.
                if (this._previewMode == value) {
                    return;
                }

                this._previewMode = value;

                this.RaisePropertyChanged("PreviewMode");

                this.RaisePropertyChanged("OriginalImageVisibility");
                // プレビューブロックの色調整後行数
                this.RaisePropertyChanged("AdjustImageRow");
                // プレビューブロックの色調整後Column数
                this.RaisePropertyChanged("AdjustImageColumn");
                // プレビューブロック画像のRow結合数
                this.RaisePropertyChanged("PreviewImageRowSpan");
                // プレビューブロックの画像のColumn結合数
                this.RaisePropertyChanged("PreviewImageColumnSpan");
                // チェックボックスのIsChecked状態の変更
                this.RaisePropertyChanged("IsSingleMode");
                this.RaisePropertyChanged("IsDoubleHorizontalMode");
                this.RaisePropertyChanged("IsDoubleVerticalMode");
                return;
            }
        }

        /// <summary>
        /// シングル表示モードの変更プロパティです。
        /// </summary>
        public bool IsSingleMode
        {
            get
            {
                if (this._previewMode == MainWindowPreviewPanel.PreviewMode.Single) {
                    return true; }
                else {
                    return false;
                }
            }
            // Only true has an effect. Setting IsSingleMode to false changes nothing; the view
            // leaves Single only when one of the two double modes is set true. The change goes
            // through PreviewMode, whose setter raises this flag along with the other two.
            set
            {
                if (value && this._previewMode != MainWindowPreviewPanel.PreviewMode.Single)
                {
                    this.PreviewMode = MainWindowPreviewPanel.PreviewMode.Single;
                }

                return;
            }
        }

        /// <summary>
        /// 縦2分割(2つ横）表示モードの変更プロパティです。
        /// </summary>
        public bool IsDoubleHorizontalMode
        {
            get
            {
                if (this._previewMode == MainWindowPreviewPanel.PreviewMode.DoubleHorizontal) {
                    return true; }
                else {
                    return false;
                }
            }
            // Setting true switches to DoubleHorizontal. Setting false falls back to Single
            // through IsSingleMode, whatever the current mode is. Example: with the mode at
            // DoubleVertical, writing false here still leads to IsSingleMode = true and
            // PreviewMode becomes Single. With the mode already Single, false does nothing.
            set
            {
                if (value && this._previewMode != MainWindowPreviewPanel.PreviewMode.DoubleHorizontal)
                {
                    this.PreviewMode = MainWindowPreviewPanel.PreviewMode.DoubleHorizontal;
                }
                else if (!value) {
                    this.IsSingleMode = true;
                }

                return;
            }
        }

        /// <summary>
        /// 横2分割(2つ縦）表示モードの変更プロパティです。
        /// </summary>
        public bool IsDoubleVerticalMode
        {
            get
            {
                if (this._previewMode == MainWindowPreviewPanel.PreviewMode.DoubleVertical) {
                    return true; }
                else {
                    return false;
                }
            }
            // Behaves like IsDoubleHorizontalMode with the roles swapped: true selects
            // DoubleVertical, and false always falls back to Single. Example: with the mode at
            // DoubleHorizontal, writing false here switches the preview to Single.
            set
            {
                if (value && this._previewMode != MainWindowPreviewPanel.PreviewMode.DoubleVertical)
                {
                    this.PreviewMode = MainWindowPreviewPanel.PreviewMode.DoubleVertical;
                }
                else if (!value) {
                    this.IsSingleMode = true;
                }

                return;
            }
        }

        /// <summary>
        /// ２分割プレビュー時の比較対象プロパティです。
        /// </summary>
        public MainWindowPreviewPanel.CompareTarget PreviewDoubledModeCompareTarget
        {
            get
            {
                return this._previewDoubledModeCompareTarget;
            }
            // Raises the three target flags along with the target, so the option controls for both
            // the old and the new target refresh in one step. Assigning the current target returns
            // early and raises nothing.
            set
            {
                if (this._previewDoubledModeCompareTarget == value) {
                    return;
                }

                this._previewDoubledModeCompareTarget = value;
                this.RaisePropertyChanged("PreviewDoubledModeCompareTarget");
                this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_Base");
                this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_BeforeAdjust");
                this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_CameraAdjust");
                return;
            }
        }

        /// <summary>
        /// プレビュー時、比較画像が元画像であるかどうかのプロパティです。
        /// </summary>
        public bool IsPreviewDoubledModeCompareTarget_Base
        {
            get
            {
                if (this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.Base) {
                    return false;
                }
                else {
                    return true;
                }
            }
            // Only true has an effect; writing false leaves the target unchanged. The new target
            // is set through PreviewDoubledModeCompareTarget, which raises this flag and the two
            // others before the extra raise below.
            set
            {
                if (value && this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.Base)
                {
                    this.PreviewDoubledModeCompareTarget = MainWindowPreviewPanel.CompareTarget.Base;
                    this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_Base");
                }
                return;
            }
        }

        /// <summary>
        /// プレビュー時、比較画像が調整前画像であるかどうかのプロパティです。
        /// </summary>
        public bool IsPreviewDoubledModeCompareTarget_BeforeAdjust
        {
            get
            {
                if (this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.BeforeAdjust) {
                    return false;
                }
                else {
                    return true;
                }
            }
            // As with the Base flag, false is ignored and true changes the target only when it
            // differs. BeforeAdjust is also the field's starting value, so this flag reads true
            // before anything is chosen.
            set
            {
                if (value && this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.BeforeAdjust)
                {
                    this.PreviewDoubledModeCompareTarget = MainWindowPreviewPanel.CompareTarget.BeforeAdjust;
                    this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_BeforeAdjust");
                }
                return;
            }
        }

        /// <summary>
        /// プレビュー時、比較画像がカメラ補正画像であるかどうかのプロパティです。
        /// </summary>
        public bool IsPreviewDoubledModeCompareTarget_CameraAdjust
        {
            get
            {
                if (this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.CameraAdjust) {
                    return false;
                }
                else {
                    return true;
                }
            }
            // true selects CameraAdjust through the target property, which refreshes all three
            // flags. Writing false while CameraAdjust is selected leaves it selected.
            set
            {
                if (value && this._previewDoubledModeCompareTarget != MainWindowPreviewPanel.CompareTarget.CameraAdjust)
                {
                    this.PreviewDoubledModeCompareTarget = MainWindowPreviewPanel.CompareTarget.CameraAdjust;
                    this.RaisePropertyChanged("IsPreviewDoubledModeCompareTarget_CameraAdjust");
                }
                return;
            }
        }

        /// <summary>
        /// GenericからのPreviewMode依存プロパティです。Collapsed:Singleモード
        /// </summary>
        public Visibility OriginalImageVisibility
        {
            // Collapsed only in Single mode; both double modes show the original image, and so
            // would any mode this getter does not list. It reads through PreviewMode, whose setter
            // raises this name.
            get
            {
                if (this.PreviewMode == MainWindowPreviewPanel.PreviewMode.Single) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// GenericからのPreviewMode依存プロパティです。
        /// </summary>
        public int AdjustImageRow
        {
            // This value and the three below place the adjusted image in a grid of two rows and
            // two columns. Single puts it at row 0, column 0, spanning both rows and both columns.
            // DoubleVertical puts it at row 1, column 0, spanning one row and two columns (the
            // lower half). DoubleHorizontal puts it at row 0, column 1, spanning two rows and one
            // column (the right half).
            get
            {
                switch (this.PreviewMode)
                {
                    case MainWindowPreviewPanel.PreviewMode.Single:
                    default:
                        return 0;
                    case MainWindowPreviewPanel.PreviewMode.DoubleVertical:
                        return 1;
                    case MainWindowPreviewPanel.PreviewMode.DoubleHorizontal:
                        return 0;
                }
            }
        }

        /// <summary>
        /// GenericからのPreviewMode依存プロパティです。
        /// </summary>
        public int PreviewImageRowSpan
        {
            // The default branches differ from one property to the next. A mode not listed in any
            // of the four switches gets row 0, column 1, row span 1 and column span 1, which is
            // the top-right cell only.
            get
            {
                switch (this.PreviewMode)
                {
                    case MainWindowPreviewPanel.PreviewMode.Single:
                        return 2;
                    case MainWindowPreviewPanel.PreviewMode.DoubleVertical:
                    default:
                        return 1;
                    case MainWindowPreviewPanel.PreviewMode.DoubleHorizontal:
                        return 2;
                }
            }
        }

        /// <summary>
        /// GenericからのPreviewMode依存プロパティです。
        /// </summary>
        public int AdjustImageColumn
        {
            // Column 1 applies to DoubleHorizontal, and to any mode not listed here, so the
            // adjusted image sits beside the other image. Single and DoubleVertical keep it in
            // column 0.
            get
            {
                switch (this.PreviewMode)
                {
                    case MainWindowPreviewPanel.PreviewMode.Single:
                        return 0;
                    case MainWindowPreviewPanel.PreviewMode.DoubleVertical:
                        return 0;
                    case MainWindowPreviewPanel.PreviewMode.DoubleHorizontal:
                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// GenericからのPreviewMode依存プロパティです。
        /// </summary>
        public int PreviewImageColumnSpan
        {
            // Single and DoubleVertical span both columns. DoubleHorizontal spans one, so its
            // image fits in the single column chosen by AdjustImageColumn.
            get
            {
                switch (this.PreviewMode)
                {
                    case MainWindowPreviewPanel.PreviewMode.Single:
                        return 2;
                    case MainWindowPreviewPanel.PreviewMode.DoubleVertical:
                        return 2;
                    case MainWindowPreviewPanel.PreviewMode.DoubleHorizontal:
                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// Fullscreenモードの変更プロパティです。
        /// </summary>
        public bool FullScreenMode
        {
            get
            {
                return this._fullscreenMode;
            }
            // A plain flag with change detection; Initialize resets it to false, which raises
            // nothing when it is already false.
            set
            {
                if (this._fullscreenMode == value) {
                    return;
                }

                this._fullscreenMode = value;
                this.RaisePropertyChanged("FullScreenMode");
                return;
            }
        }

        /// <summary>
        /// プレビュー倍率がオートかどうかの判定プロパティです。
        /// </summary>
        public bool IsZoomAuto
        {
            get
            {
                // PreviewZoomRatio is truncated to int and matched against 0 to 4: 0 auto, 1 50%,
                // 2 100%, 3 200%, 4 400%, across these five properties. Any other index leaves all
                // five false. These flags have no setter; the view model raises them when the
                // ratio changes (PCUViewModel.OnRenderingParameterChanged).
                return (int)this.PreviewAdjustment.PreviewZoomRatio == 0;
            }
        }

        /// <summary>
        /// プレビュー倍率が50%設定かどうかの判定プロパティです。
        /// </summary>
        public bool IsZoom50
        {
            get
            {
                // Index 1 selects this flag. The cast truncates toward zero, so if
                // PreviewZoomRatio holds a fraction, a value of 1.9 also reads as 50% here, while
                // 2.0 reads as 100%.
                return (int)this.PreviewAdjustment.PreviewZoomRatio == 1;
            }
        }

        /// <summary>
        /// プレビュー倍率が100%設定かどうかの判定プロパティです。
        /// </summary>
        public bool IsZoom100
        {
            get
            {
                // true for index 2. Only one of the five zoom flags can be true at a time, because
                // each compares the same truncated value with a different constant.
                return (int)this.PreviewAdjustment.PreviewZoomRatio == 2;
            }
        }

        /// <summary>
        /// プレビュー倍率が200%設定かどうかの判定プロパティです。
        /// </summary>
        public bool IsZoom200
        {
            get
            {
                // true for index 3, so a ratio of 3 selects 200% and every other zoom flag reads
                // false.
                return (int)this.PreviewAdjustment.PreviewZoomRatio == 3;
            }
        }

        /// <summary>
        /// プレビュー倍率が400%設定かどうかの判定プロパティです。
        /// </summary>
        public bool IsZoom400
        {
            get
            {
                // true for index 4. An index of 5 or more, or a negative one below -0.99, leaves
                // all five flags false.
                return (int)this.PreviewAdjustment.PreviewZoomRatio == 4;
            }
        }

        /// <summary>
        /// ヒストグラム表示状態の変更プロパティです。
        /// </summary>
        public bool IsHistogramVisible
        {
            get
            {
                return this._isHistogramVisible;
            }
            set
            {
                if (this._isHistogramVisible == value) {
                    return;
                }
                this._isHistogramVisible = value;
                this.RaisePropertyChanged("IsHistogramVisible");
                return;
            }
        }

        /// <summary>
        /// ヒストグラムの表示モード変更プロパティです。
        /// </summary>
        public HistogramView.HistogramDisplayMode HistogramDispMode
        {
            get
            {
                return this._histogramDispMode;
            }
            set
            {
                if (this._histogramDispMode != value){
                    this._histogramDispMode = value;
                    this.RaisePropertyChanged("HistogramDispMode");
                }
                return;
            }
        }

        /// <summary>
        /// Shareコントロールの表示状態の変更プロパティです。
        /// </summary>
        public bool IsShareVisible
        {
            get
            {
                return this._isShareVisible;
            }
            set
            {
                if (this._isShareVisible == value){
                    return;
                }
                this._isShareVisible = value;
                this.RaisePropertyChanged("IsShareVisible");
                return;
            }
        }

        /// <summary>
        /// マウス座標(画像上)の変更プロパティです。
        /// </summary>
        public Nullable<Point> MousePointOnImage
        {
            get
            {
                return this._mousePointOnImage;
            }
            // The XOR is true when exactly one side is null, so moving onto or off the image
            // always notifies. When both sides have a value, the points are compared by
            // coordinates. Example: null to (10,20) notifies, (10,20) to (10,20) does not, and
            // null to null does not.
            set
            {
                Nullable<Point> before = this._mousePointOnImage;
                Nullable<Point> after = value;
                
                if ((before.HasValue ^ after.HasValue) ||
                    (before.HasValue &&after.HasValue && before.Value != after.Value))
                {
                    this._mousePointOnImage = value;
                    this.RaisePropertyChanged("MousePointOnImage");
                }
                return;
            }
        }

        /// <summary>
        /// Pickerで読み取ったピクセルデータの変更プロパティです。
        /// </summary>
        public pcu.MANAGED_PIXEL_DATA PixelData
        {
            get
            {
                return this._pixelData;
            }
            // The new data is compared with the held object using !=, so assigning the object
            // already held raises nothing. PickerStatus is separate and is not changed when pixel
            // data arrives.
            set
            {
                if (this._pixelData != value)
                {
                    this._pixelData = value;
                    this.RaisePropertyChanged("PixelData");
                }
                return;
            }
        }

        /// <summary>
        /// ピクセルデータ情報取得モードの変更プロパティです。
        /// </summary>
        public PickerMode PickerStatus
        {
            get
            {
                return this._pickerStatus;
            }
            // None, the starting value, means no pick is in progress. BlackPoint and WhitePoint
            // select which picker is active, and only an actual change is raised.
            set
            {
                if (this._pickerStatus != value) {
                    this._pickerStatus = value;
                    this.RaisePropertyChanged("PickerStatus");
                }
                return;
            }
        }

        /// <summary>
        /// Previe用の画像調整を取る管理プロパティです。
        /// </summary>
        public bool ApplyPreview
        {
            get
            {
                return this._applyPreview;
            }
            // The field starts false and Initialize sets it true, so the first Initialize call,
            // made from the constructor, always raises ApplyPreview.
            set
            {
                if (this._applyPreview != value) {
                    this._applyPreview = value;
                    this.RaisePropertyChanged("ApplyPreview");
                }
                return;
            }
        }

        /// <summary>
        /// 元画像のBitmapSourceの変更プロパティです。
        /// </summary>
        public BitmapSource OriginalImage
        {
            get
            {
                return this._originalImage;
            }
            set
            {
                if (this._originalImage != value){
                    this._originalImage = value;
                    this.RaisePropertyChanged("OriginalImage");
                }
                return;
            }
        }

        /// <summary>
        /// プレビュー画像の表示領域(View上)の変更プロパティです。
        /// </summary>
        public Rect PreviewImageSize
        {
            get
            {
                return this._previewImageSize;
            }
            // Only Width and Height are compared. A Rect that differs in X or Y alone is neither
            // stored nor raised, so the held X and Y keep their earlier values. The starting value
            // is 0,0,200,200, so assigning any 200x200 rect first is ignored as well.
            set
            {
                if (this._previewImageSize.Width != value.Width || this._previewImageSize.Height != value.Height)
                {
                    this._previewImageSize = value;
                    this.RaisePropertyChanged("PreviewImageSize");
                }
                return;
            }
        }

        /// <summary>
        /// 編集中のピクチャーコントロールを上書き保存できるかを判定するプロパティです。
        /// </summary>
        public bool CanOverwriteCurrentPiccon
        {
            // true only when all three conditions hold: the edited parameters are modified, they
            // belong to a custom control, and the current product version equals the version they
            // were saved with. Example: a modified custom control saved at version 2, while the
            // selected product is at version 3, gives false. In this class only the CurrentProduct
            // setter raises this name.
            get
            {
                if (this.PictureControlParameters.IsModified &&
                    this.PictureControlParameters.IsCustomPiccon &&
                    this.CurrentPicConVersion == this.PictureControlParameters.SavedPictureControlVersion)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 選択中のクリエイティブピクチャーコントロールのリストの変更プロパティです。
        /// </summary>
        public List<int> SelectedPictureControlIDList
        {
            get
            {
                return this._selectedPictureControlIDList;
            }
            // Only the list reference is compared, so replacing the list notifies but adding or
            // removing IDs in the held list raises nothing. The field starts as an empty list, not
            // null.
            set
            {
                if (this._selectedPictureControlIDList != value) {
                    this._selectedPictureControlIDList = value;
                    this.RaisePropertyChanged("SelectedPictureControlIDList");
                }
            }
        }

        /// <summary>
        /// 選択中のクリエイティブピクチャーコントロール(文字列)が複数選択可能かどうかを示します。
        /// </summary>
        public bool IsTextMultiSelectionEnabled
        {
            // When the ID is -1, the answer comes from the main window's view model: true exactly
            // when its Init command can execute with a null parameter. Any other ID gives true.
            // This path requires App.AppMainWindow's DataContext to be a PCUViewModel whenever the
            // ID is -1.
            get
            {
                if (this.CurrentPictureControlID == -1)
                {
                    PCUViewModel viewModel = App.AppMainWindow.DataContext as PCUViewModel;

                    if (viewModel.Init.CanExecute(null))
                    {
                        return true;
                    }

                    return false;
                }
                return true;
            }
            set
            {
                if (this._isTextMultiSelectionEnabled != value)
                {
                    this._isTextMultiSelectionEnabled = value;
                    this.RaisePropertyChanged("IsTextMultiSelectionEnabled");
                }
            }
        }



        /// <summary>
        /// プレビュー調整に対応している編集ピクチャーコントロール(文字列)か判定するプロパティです。
        /// </summary>
        public bool IsPreviewEnabled
        {
            // -1 gives false, and every other ID gives true, including other negative values. The
            // CurrentPictureControlID setter raises this name whenever the ID changes.
            get
            {
                if (this.CurrentPictureControlID == -1) {
                    return false;
                };
                return true;
            }
        }



        /// <summary>
        /// ピクチャーコントロール調整に対応している編集ピクチャーコントロールか判定するプロパティです。
        /// </summary>
        public bool IsAdjustmentControlEnabled
        {
            // Uses the same -1 test as IsPreviewEnabled, so the two always agree, and both are
            // raised together by the CurrentPictureControlID setter.
            get
            {
                if (this.CurrentPictureControlID == -1) {
                    return false;
                };
                return true;
            }
        }



        /// <summary>
        /// 編集中のクリエイティブピクチャーコントロールの比較判定の変更プロパティです。
        /// </summary>
        public int CurrentPictureControlID
        {
            get
            {
                return this._currentPictureControlID;
            }
            // After storing the ID, the setter raises every property computed from it, so the
            // multi-select state, the enable flags and the colour or monochrome control groups
            // refresh together. The monochrome flag also depends on PictureControlList, and that
            // list's setter does not raise these names.
            set
            {
                if (this._currentPictureControlID != value)
                {
                    this._currentPictureControlID = value;
                    // クリエイティブからその他PCに変更する際に、複数選択リストを更新させる必要がある
                    this.RaisePropertyChanged("IsTextMultiSelectionEnabled");
                    this.RaisePropertyChanged("CurrentPictureControlID");

                    this.RaisePropertyChanged("IsControlsForColorVisible");
                    this.RaisePropertyChanged("IsControlsForMonochromeVisible");
                    this.RaisePropertyChanged("IsPreviewEnabled");
                    this.RaisePropertyChanged("IsAdjustmentControlEnabled");
                }
            }
        }

        /// <summary>
        /// The list entry of the current ID decides which adjustment controls show: the filter and
        /// toning controls for a monochrome entry, the colour controls otherwise.
        /// </summary>
        public bool IsControlsForMonochromeVisible
        {
            // Any scans the whole list on every read. If no entry has the current ID, for example
            // -1 or an ID not yet loaded, the result is false and the colour controls show. If
            // several entries share the ID, one monochrome entry among them is enough to give
            // true.
            get { return this.PictureControlList.Any(p => p.PicconID == this.CurrentPictureControlID && p.IsMonochrome); }
        }

        /// <summary>
        /// Always the negation of IsControlsForMonochromeVisible, so exactly one of the two control
        /// groups is visible at any time; both are raised together when the ID changes.
        /// </summary>
        public bool IsControlsForColorVisible
        {
            get { return !this.IsControlsForMonochromeVisible; }
        }

        /// <summary>
        /// 機種変更が可能かどうかの変更プロパティです。
        /// </summary>
        private bool _canChangeProduct = true;
        public bool CanChangeProduct
        {
            get
            {
                return _canChangeProduct;
            }
            // Starts true and notifies only on a real change. Views bound to it enable or disable
            // the camera-model selection accordingly.
            set
            {
                if (_canChangeProduct != value)
                {
                    _canChangeProduct = value;
                    RaisePropertyChanged("CanChangeProduct");
                }
            }
        }

        /// <summary>
        /// 編集中のピクチャーコントロールデータの変更プロパティです。
        /// </summary>
        public PictureControlParameters PictureControlParameters
        {
            get
            {
                return this._picconParameters;
            }
            // Only replacing the object notifies. Changes made to the held instance's own
            // properties, such as IsModified, are not raised through this class, and neither are
            // CanOverwriteCurrentPiccon or IsCurrentProcessMatch, which read it.
            set
            {
                if (this._picconParameters != value)
                {
                    this._picconParameters = value;
                    this.RaisePropertyChanged("PictureControlParameters");
                }
            }
        }

        /// <summary>
        /// 編集中のピクチャーコントロールのVersion変更プロパティです。
        /// </summary>
        public int CurrentPicConVersion
        {
            get
            {
                return this._currentPicConVersion;
            }
            // Zero is ignored, so once a nonzero version has been stored it can change only to
            // another nonzero value. Example: set 3, then 0, and the version stays 3 with no
            // notification. The field starts at 0 until the first product is chosen.
            set
            {
                if (this._currentPicConVersion != value && value != 0)
                {
                    this._currentPicConVersion = value;
                    this.RaisePropertyChanged("CurrentPicConVersion");
                }
                return;
            }
        }

        /// <summary>
        /// 編集中のデバイス情報(選択ピクチャーコントロールのバージョン状態)かの変更プロパティです。
        /// 機種変更UIの表示制御で使用します。
        /// </summary>
        public bool IsCurrentProcessMatch
        {
            // Three checks return true without comparing anything: while an image is loading, when
            // the recorded version is 0, and when the current version is 0. Only when not loading
            // and both versions are nonzero are they compared. Example: recorded 2 and current 3
            // give false; 3 and 3 give true. No setter in this class raises this name.
            get
            {
                bool isProcessMatch = true;

                if (IsLoadingImage == true)
                {
                    // 切り替わり中はエラー表示させない
                    return true;
                }

                if (this.PictureControlParameters.RecordedPictureControlVersion == 0)
                {
                    // 初回起動中はエラー表示させない
                    return true;
                }

                if (this.CurrentPicConVersion == 0)
                {
                    // 初回起動中はエラー表示させない
                    return true;
                }

                if (this.PictureControlParameters.RecordedPictureControlVersion != this.CurrentPicConVersion)
                {
                    isProcessMatch = false;
                }
                else {
                    isProcessMatch = true;
                }

                return isProcessMatch;
            }

        }


        /// <summary>
        /// 編集中のデバイス情報(選択ピクチャーコントロールのバージョン状態)の変更プロパティです。
        /// 機種変更UIの表示制御で使用します。
        /// </summary>
        public ProductInfo CurrentProduct
        {
            get
            {
                return this._currentProduct;
            }
            // Assigning the product already held does nothing. Otherwise the outgoing product
            // becomes PreviousProduct, the version is taken from the new product, and the
            // notifications follow, so listeners of CanOverwriteCurrentPiccon already see the new
            // version.
            set
            {
                if (this._currentProduct != value)
                {
                    // PreviousProduct must be assigned before the field is overwritten; reversing
                    // these two lines would make it equal to the new product.
                    this.PreviousProduct = this._currentProduct;
                    this._currentProduct = value;

                    // null sets version 2. A product whose PicconVersion is 0 leaves the version
                    // unchanged, because the CurrentPicConVersion setter ignores zero.
                    if(this._currentProduct != null)
                    {
                        this.CurrentPicConVersion = this._currentProduct.PicconVersion;
                    }
                    else
                    {
                        this.CurrentPicConVersion = 2;
                    }

                    this.RaisePropertyChanged("CurrentProduct");
                    this.RaisePropertyChanged("CanOverwriteCurrentPiccon");
                }
            }
        }

        /// <summary>
        /// 機種変更UIの前回の選択機種(ユーザー登録機種)のバージョン状態の変更プロパティです。
        /// </summary>
        public ProductInfo PreviousProduct
        {
            get
            {
                return this._previousProduct;
            }
            set
            {
                if (this._previousProduct != value)
                {
                    this._previousProduct = value;
                    this.RaisePropertyChanged("PreviousProduct");
                }
            }
        }

        /// <summary>
        /// プレビュー調整用のパラメーターの変更プロパティです。
        /// </summary>
        public PreviewAdjustmentParameters PreviewAdjustment
        {
            get { return this._previewAdjustment; }
            // The value must not be null, because SuppressEvent is read on it. The field is stored
            // before the lock is taken. When SuppressEvent is true, the object is swapped without
            // notification, and bindings keep showing the old instance's values until something
            // else raises.
            set
            {
                if (this._previewAdjustment != value)
                {
                    this._previewAdjustment = value;

                    // The notification is raised while paLockObject is held, so handlers run
                    // inside the lock. Other code that locks the same object waits until those
                    // handlers return.
                    lock (this.paLockObject)
                    {
                        if (value.SuppressEvent != true)
                        {
                            this.RaisePropertyChanged("PreviewAdjustment");
                        }
                    }

                }
            }
        }


        /// <summary>
        /// ピクチャーコントロールデータのリストの変更プロパティです。
        /// </summary>
        public List<PictureControlParameters> PictureControlList
        {
            get { return this._picconList; }
            // Replacing the list raises only PictureControlList. The monochrome and colour control
            // flags read this list but are not raised here, and adding items to the held list
            // raises nothing.
            set
            {
                if (this._picconList != value)
                {
                    this._picconList = value;
                    this.RaisePropertyChanged("PictureControlList");
                }
            }
        }

        /// <summary>
        /// ピクチャーコントロール表示用(View)のコレクションの変更プロパティです。
        /// </summary>
        public List<PicConItemPanel> PictureControlViewList
        {
            get { return this._picconViewList; }
            // Only the reference is compared, so the view panels list notifies when it is
            // replaced, not when panels are added to or removed from the held list.
            set
            {
                if (this._picconViewList != value)
                {
                    this._picconViewList = value;
                    this.RaisePropertyChanged("PictureControlViewList");
                }
            }
        }

        /// <summary>
        /// ピクチャーコントロール調整の表示モード(ピクコン/カーブ)の変更プロパティです。
        /// </summary>
        public DisplayMode PicconDisplayMode
        {
            get { return this._picconDisplayMode; }
            // Notifies only when the display mode actually changes between its values.
            set
            {
                if (this._picconDisplayMode != value)
                {
                    this._picconDisplayMode = value;
                    this.RaisePropertyChanged("PicconDisplayMode");
                }
            }
        }

        /// <summary>
        /// ピクチャーコントロールのリスト表示モード(リスト/カテゴリ別)の変更プロパティです。
        /// </summary>
        public string PicconSortKey
        {
            get { return this._picconSortKey; }
            // string != compares contents, so assigning an equal string held in a different
            // instance raises nothing. A change in letter case does count as a change.
            set
            {
                if (this._picconSortKey != value)
                {
                    this._picconSortKey = value;
                    this.RaisePropertyChanged("PicconSortKey");
                }
            }
        }

        /// <summary>
        /// ピクチャーコントロールのリスト表示のソート方向(昇順/降順)の変更プロパティです。
        /// </summary>
        public ListSortDirection PicconSortDirection
        {
            get { return this._picconSortDirection; }
            // Starts Ascending, and only a real change of direction is raised.
            set
            {
                if (this._picconSortDirection != value)
                {
                    this._picconSortDirection = value;
                    this.RaisePropertyChanged("PicconSortDirection");
                }
            }
        }

        /// <summary>
        /// プレビュー画像から取得したアプリケーション独自フォーマットのヒストグラムデータの変更プロパティです。
        /// </summary>
        public pcu.MANAGED_HISTOGRAM_DATA HistogramData
        {
            get { return this._histogramData; }
            // Histogram data is compared with != against the held object, so only a different
            // object notifies; refilling the held object in place raises nothing.
            set
            {
                if (this._histogramData != value)
                {
                    this._histogramData = value;
                    this.RaisePropertyChanged("HistogramData");
                }
            }
        }

        /// <summary>
        /// 機種一覧情報のリストの変更プロパティです。
        /// </summary>
        public List<ProductInfo> AllProductList
        {
            get { return this._allProductList; }
            // Only the reference is compared; the full model list notifies when replaced, not when
            // edited in place.
            set
            {
                if (this._allProductList != value)
                {
                    this._allProductList = value;
                    this.RaisePropertyChanged("AllProductList");
                }
            }
        }

        /// <summary>
        /// ユーザー選択の機種情報の表示用のリストの変更プロパティです。
        /// </summary>
        public List<ProductInfo> UserProductList
        {
            get { return this._userProductList; }
            // Also raises UserProductListForSelect so the selection combo box is rebuilt from the
            // new list. Edits made in place to the held list raise neither name.
            set
            {
                if (this._userProductList != value)
                {
                    this._userProductList = value;
                    this.RaisePropertyChanged("UserProductList");
                    this.RaisePropertyChanged("UserProductListForSelect");
                }
            }
        }

        /// <summary>
        /// アプリケーション設定情報の変更プロパティです。
        /// </summary>
        public PreferenceData Preferences
        {
            get { return this._preferences; }
            // Preferences is created by the constructor, so it is non-null unless replaced with
            // null. Replacing it notifies, but changes to its own members do not pass through
            // here.
            set
            {
                if (this._preferences != value)
                {
                    this._preferences = value;
                    this.RaisePropertyChanged("Preferences");
                }
            }
        }

        /// <summary>
        /// ガンマ調整最大値点 と ハイライト回復調整点 との競合状態を管理するプロパティです。
        /// </summary>
        public AnchorPointChangeRequestManager AnchorPointChangeRequestMgr
        {
            get { return this._anchorPointChangeRequestMgr; }
            // Replacing the manager notifies; the constructor assigns the first instance, so
            // readers find it non-null from the start.
            set
            {
                if (this._anchorPointChangeRequestMgr != value)
                {
                    this._anchorPointChangeRequestMgr = value;
                    this.RaisePropertyChanged("AnchorPointChangeRequestMgr");
                }
            }
        }

        /// <summary>
        /// ヒストグラムビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        public bool IsHistogramExpanded
        {
            get
            {
                return this._isHistogramExpanded;
            }
            // This panel flag and the adjustment, tone curve and share panel flags all start true,
            // so every panel begins expanded. Each notifies only on a real change.
            set
            {
                if (this._isHistogramExpanded != value)
                {
                    this._isHistogramExpanded = value;
                    this.RaisePropertyChanged("IsHistogramExpanded");
                }
            }
        }

        /// <summary>
        /// 調整ビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        public bool IsAdjustmentExpanded
        {
            get
            {
                return this._isAdjustmentExpanded;
            }
            set
            {
                if (this._isAdjustmentExpanded != value)
                {
                    this._isAdjustmentExpanded = value;
                    this.RaisePropertyChanged("IsAdjustmentExpanded");
                }
            }
        }

        /// <summary>
        /// トーンカーブビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        public bool IsToneCurveExpanded
        {
            get
            {
                return this._isToneCurveExpanded;
            }
            set
            {
                if (this._isToneCurveExpanded != value)
                {
                    this._isToneCurveExpanded = value;
                    this.RaisePropertyChanged("IsToneCurveExpanded");
                }
            }
        }

        /// <summary>
        /// シェアビューを拡張表示するかを判定するフラグの管理プロパティです。
        /// </summary>
        public bool IsShareExpanded
        {
            get
            {
                return this._isShareExpanded;
            }
            set
            {
                if (this._isShareExpanded != value)
                {
                    this._isShareExpanded = value;
                    this.RaisePropertyChanged("IsShareExpanded");
                }
            }
        }

        /// <summary>
        /// 調整状態の高速化のために.ini保存先ディレクトリ名含めたファイルパスを保持する入出力ディクショナリです。
        /// </summary>
        public List<string> PicconFilePathList
        {
            get { return this._picconFilePathList; }
            // Starts null, so readers must check for null until a list is assigned. Only replacing
            // the list notifies.
            set
            {
                if (this._picconFilePathList != value)
                {
                    this._picconFilePathList = value;
                    this.RaisePropertyChanged("PicconFilePathList");
                }
            }
        }

        /// <summary>
        /// ピクチャーコントロール調整後の画像プレビュー表示領域(View上)の変更プロパティです。
        /// </summary>
        public Size AdjustedImagePreviewSize
        {
            get
            {
                return this._adjustedImagePreviewSize;
            }
            // A new size is stored only when its width or height differs. Starting from 0x0,
            // assigning 640x480 notifies, and assigning 640x480 again does not.
            set
            {
                if (this._adjustedImagePreviewSize != value)
                {
                    if (this._adjustedImagePreviewSize.Width != value.Width || this._adjustedImagePreviewSize.Height != value.Height)
                    {
                        this._adjustedImagePreviewSize = value;
                        this.RaisePropertyChanged("AdjustedImagePreviewSize");
                    }
                }
            }
        }

        /// <summary>
        /// 横方向に対して、プレビュー領域における画像の中心点の位置の変更プロパティです。0.0 ~ 1.0
        /// </summary>
        public Point ImageCenterRatio
        {
            get
            {
                return this._imageCenterRatio;
            }
            // X and Y are compared separately, and a change in either one stores and notifies. The
            // documented range of 0.0 to 1.0 is not enforced here; any value is stored as given.
            set
            {
                if (this._imageCenterRatio.X != value.X || this._imageCenterRatio.Y != value.Y)
                {
                    this._imageCenterRatio = value;
                    this.RaisePropertyChanged("ImageCenterRatio");
                }
            }
        }

        /// <summary>
        /// モニターのカラープロファイルのファイルパスの変更プロパティです。
        /// </summary>
        public string MonitorColorProfilePath
        {
            get
            {
                return this._monitorColorProfilePath;
            }
            set
            {
                // The path is compared by string contents, and only a different path raises
                // MonitorColorProfilePath. The field starts null.
                if (this._monitorColorProfilePath != value)
                {
                    this._monitorColorProfilePath = value;
                    this.RaisePropertyChanged("MonitorColorProfilePath");
                }
            }
        }

        /// <summary>
        /// プレビュー調整が施された画像のBitmapSourceのプロパティです。
        /// </summary>
        public BitmapSource AdjustedImage
        {
            get
            {
                return this._adjustedImage;
            }
            set
            {
                if (this._adjustedImage != value)
                {
                    this._adjustedImage = value;
                    this.RaisePropertyChanged("AdjustedImage");
                }
                return;
            }
        }

        /// <summary>
        /// 画像ファイルを指すファイルパスを管理する入出力用プロパティです。
        /// </summary>
        public string ImageFilePath
        {
            get
            {
                return this._imageFilePath;
            }
            // String comparison is ordinal and case-sensitive, so a path differing only in letter
            // case counts as a new value and notifies.
            set
            {
                if (this._imageFilePath != value)
                {
                    this._imageFilePath = value;
                    this.RaisePropertyChanged("ImageFilePath");
                }
                return;
            }
        }

        /// <summary>
        /// LoadStaructureで読み込み時の画像ファイルを指すファイルパスを管理する入出力用プロパティです。
        /// </summary>
        public string LoadingImageFilePath
        {
            get
            {
                return this._loadingImageFilePath;
            }
            // Held separately from ImageFilePath, so the path being loaded can differ from the
            // image currently shown. It notifies only when the string changes.
            set
            {
                if (this._loadingImageFilePath != value)
                {
                    this._loadingImageFilePath = value;
                    this.RaisePropertyChanged("LoadingImageFilePath");
                }
                return;
            }
        }

        /// <summary>
        /// LoadStaructure時の.ini保存情報を復元するかを管理プロパティです。
        /// </summary>
        public bool NeedsRecoverPreviewAdjustment
        {
            get
            {
                return this._needsRecoverPreviewAdjustment;
            }
            // The restore flag notifies only when it flips. Code that sets it decides whether
            // saved preview adjustments are reapplied after loading.
            set
            {
                if (this._needsRecoverPreviewAdjustment != value)
                {
                    this._needsRecoverPreviewAdjustment = value;
                    this.RaisePropertyChanged("NeedsRecoverPreviewAdjustment");
                }
                return;
            }
        }

        /// <summary>
        /// 起動引数の.ini/.uppの判定の管理プロパティです。
        /// </summary>
        public string LoadingCustomCurveFilePath
        {
            get
            {
                return this._loadingCustomCurveFilePath;
            }
            // Starts null, and only a different string notifies.
            set
            {
                if (this._loadingCustomCurveFilePath != value)
                {
                    this._loadingCustomCurveFilePath = value;
                    this.RaisePropertyChanged("LoadingCustomCurveFilePath");
                }
                return;
            }
        }

        /// <summary>
        /// D2Xモードでの画像読み込みを行っているかを管理プロパティです。
        /// </summary>
        public bool IsD2XModeCameraImage
        {
            get
            {
                return this._isD2XModeCameraImage;
            }
            // Notifies only on a change.
            set
            {
                if (this._isD2XModeCameraImage != value)
                {
                    this._isD2XModeCameraImage = value;
                    this.RaisePropertyChanged("IsD2XModeCameraImage");
                }
                return;
            }
        }

        /// <summary>
        /// ワーキング画像ファイル(LogLinearTIFF)の読み込み状態を判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsLoadingImage
        {
            get
            {
                return this._isLoadingImage;
            }
            // After raising IsLoadingImage, the setter asks WPF to query every command's
            // CanExecute again, so commands that depend on loading update without waiting for user
            // input. Dispatcher.Invoke is synchronous: called from a worker thread, it blocks
            // until the UI thread has run the request. IsCurrentProcessMatch reads this flag but
            // is not raised here.
            set
            {
                if (this._isLoadingImage != value)
                {
                    this._isLoadingImage = value;
                    this.RaisePropertyChanged("IsLoadingImage");

                    // コマンドの実行可否を再評価させます。
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
            }
        }

        /// <summary>
        /// dppに選択された画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsDisplayingLoadImageError
        {
            get
            {
                return this._isDisplayingLoadImageError;
            }
            // A plain flag with change detection that starts false.
            set
            {
                if (this._isDisplayingLoadImageError != value)
                {
                    this._isDisplayingLoadImageError = value;
                    this.RaisePropertyChanged("IsDisplayingLoadImageError");
                }
            }
        }

        /// <summary>
        /// 開いた画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsInvalidExtensionImageFile
        {
            get
            {
                return this._isInvalidExtensionImageFile;
            }
            // Kept separate from IsInvalidImageFilePath, so the error for an opened file and the
            // error for a loaded path can be shown independently.
            set
            {
                if (this._isInvalidExtensionImageFile != value)
                {
                    this._isInvalidExtensionImageFile = value;
                    this.RaisePropertyChanged("IsInvalidExtensionImageFile");
                }
            }
        }

        /// <summary>
        /// LoadStaructure時の開いた画像ファイルが対応していない拡張子であるか判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsInvalidImageFilePath
        {
            get
            {
                return this._isInvalidImageFilePath;
            }
            // Starts false, and only a change notifies.
            set
            {
                if (this._isInvalidImageFilePath != value)
                {
                    this._isInvalidImageFilePath = value;
                    this.RaisePropertyChanged("IsInvalidImageFilePath");
                }
            }
        }


        /// <summary>
        /// カスタムトーンカーブ.iniの編集中かを判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsEditingCustomCurve
        {
            get
            {
                return this._isEditingCustomCurve;
            }
            // Starts false and notifies only when the flag flips.
            set
            {
                if (this._isEditingCustomCurve != value)
                {
                    this._isEditingCustomCurve = value;
                    this.RaisePropertyChanged("IsEditingCustomCurve");
                }
            }
        }

        /// <summary>
        /// 画像ファイルが読み込まれたか判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsLoadedFirstImageFile
        {
            get
            {
                return this._isLoadedFirstImageFile;
            }
            // Starts false; the setter does not stop the flag from being set back to false.
            set
            {
                if (this._isLoadedFirstImageFile != value)
                {
                    this._isLoadedFirstImageFile = value;
                    this.RaisePropertyChanged("IsLoadedFirstImageFile");
                }
            }
        }

        /// <summary>
        /// 元画像をレンダリングしているかを判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsRendering_OriginalImage
        {
            get
            {
                return this._isRendering_OriginalImage;
            }
            // The original-image rendering flag is independent of IsRendering_AdjustedImage, so
            // both renders can be reported as running at the same time.
            set
            {
                if (this._isRendering_OriginalImage != value)
                {
                    this._isRendering_OriginalImage = value;
                    this.RaisePropertyChanged("IsRendering_OriginalImage");
                }
            }
        }

        /// <summary>
        /// 編集画像をレンダリング中かを判定するフラグの管理用プロパティです。
        /// </summary>
        public bool IsRendering_AdjustedImage
        {
            get
            {
                return this._isRendering_AdjustedImage;
            }
            // Starts false, and each change is raised.
            set
            {
                if (this._isRendering_AdjustedImage != value)
                {
                    this._isRendering_AdjustedImage = value;
                    this.RaisePropertyChanged("IsRendering_AdjustedImage");
                }
            }
        }

        /// <summary>
        /// 元画像のレンダリングの進捗状況の変更プロパティです。
        /// </summary>
        public int LoadingProgress
        {
            get
            {
                return this._loadingProgress;
            }
            // Any int is stored; no range is enforced, so callers decide the scale. Only a changed
            // value notifies.
            set
            {
                if (this._loadingProgress != value)
                {
                    this._loadingProgress = value;
                    this.RaisePropertyChanged("LoadingProgress");
                }
            }
        }

        /// <summary>
        /// レンダリングの進捗状況の管理プロパティです。
        /// </summary>
        public int RenderingProgress_OriginalImage
        {
            get
            {
                return this._renderingProgress_OriginalImage;
            }
            // Like LoadingProgress, this is not clamped, and repeated equal values raise nothing,
            // which keeps frequent progress updates from flooding bindings.
            set
            {
                if (this._renderingProgress_OriginalImage != value)
                {
                    this._renderingProgress_OriginalImage = value;
                    this.RaisePropertyChanged("RenderingProgress_OriginalImage");
                }
            }
        }

        /// <summary>
        /// 編集画像のレンダリングの進捗状況の管理プロパティです。
        /// </summary>
        public int RenderingProgress_AdjustedImage
        {
            get
            {
                return this._renderingProgress_AdjustedImage;
            }
            // The adjusted-image progress is separate from the original-image progress, so each
            // render's progress can be tracked alone. It is unclamped and notifies only on change.
            set
            {
                if (this._renderingProgress_AdjustedImage != value)
                {
                    this._renderingProgress_AdjustedImage = value;
                    this.RaisePropertyChanged("RenderingProgress_AdjustedImage");
                }
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 初期化処理を司ります。
        /// </summary>
        public void Initialize()
        {
            // The field starts false, so the first call, made from the constructor, always raises
            // ApplyPreview; later calls raise it only if it was set false in between.
            this.ApplyPreview = true;   // エラー終了時などで、カメラ固有補正DLLを再処理させるために、必要

            // These writes go through the setters, so each raises only on a real change. After
            // construction, FullScreenMode and IsHistogramVisible are already false and raise
            // nothing, while IsShareVisible goes from false to true and notifies.
            this.FullScreenMode = false;
            this.IsHistogramVisible = false;
            this.IsShareVisible = true;

            // プレビュー倍率の設定
            this.PreviewAdjustment.PreviewZoomRatio = 0;
            // Zoom index 0 reads as auto through IsZoomAuto, and rotation returns to 0. Both are
            // written directly on the PreviewAdjustment object, so this class's PreviewAdjustment
            // setter is not involved and the five zoom flags are not raised from here.
            this.PreviewAdjustment.PreviewRotationDegree = 0;
        }
        #endregion
    }
}
