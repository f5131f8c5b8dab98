/*
 * Saves and restores the user interface state under HKEY_CURRENT_USER: display options, window and
 * popup rectangles, pane widths, panel expansion flags, the last preview adjustment, sort and
 * display settings, and the image to open at startup. Each Load method reads registry values into
 * the view model's Properties and Preferences, and each Save method writes them back under the
 * same value names. The Remove methods delete a whole subtree so that the next Load falls back to
 * defaults. Booleans are stored as DWORD 0/1, rectangles as four integer values, and pane widths
 * as GridLength text. LoadControlStateData decides the startup image through GetLoadingImageInfo.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;

namespace PictureControlUtility2 {
    class PreferenceManager {
        /// <summary>
        /// Holds display options; as the parent of WindowStates and WindowStates2, deleting it also
        /// removes both of those trees.
        /// </summary>
        private String registryPath = @"Software\Bellerio\Picture Control Utility 2\Preferences";
        /// <summary>
        /// Holds popup rectangles, pane and expansion state, preview adjustment and control state;
        /// RemoveWindowPosData clears all of it at once.
        /// </summary>
        private String regWindowPath = @"Software\Bellerio\Picture Control Utility 2\Preferences\WindowStates";
        /// <summary>
        /// A sibling of WindowStates rather than a child, so main window size and maximized state
        /// survive RemoveWindowPosData.
        /// </summary>
        private String regWindowNoResetPath = @"Software\Bellerio\Picture Control Utility 2\Preferences\WindowStates2";
        /// <summary>
        /// Shared key whose DefaultFile value names an image to open; GetLoadingImageInfo reads it
        /// and then blanks it.
        /// </summary>
        private String regDefaultFilePath = @"Software\Bellerio\Common\PictureControl";
        private String regFirstLaunchPath = @"Software\Bellerio\Picture Control Utility 2\FirstLaunch";

        /// <summary>
        /// Pixel widths used when no width has been stored for the first or third pane.
        /// </summary>
        private const double C_FIRSTPANE_DEFAULT = 256;
        private const double C_THIRDPANE_DEFAULT = 220;
        /// <summary>
        /// Codes written for PicconSortDirection; when reading, a missing value counts as
        /// ascending.
        /// </summary>
        private const int C_SORT_ASC = 0;
        private const int C_SORT_DESC = 1;

        /// <summary>
        /// 初回起動確認用レジストリ情報の削除
        /// </summary>
        public void RemoveFirstLaunch() {
            try {
                // DeleteSubKeyTree throws if the key does not exist; the empty catch makes
                // removing an absent key a no-op.
                Registry.CurrentUser.DeleteSubKeyTree(this.regFirstLaunchPath);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// 初回起動確認
        /// </summary>
        /// <returns></returns>
        public Boolean IsFirstLaunch() {
            Boolean isFirstLaunch = true;
            // CreateSubKey opens the key, creating it if needed, so a fresh profile yields an
            // empty key rather than null.
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regFirstLaunchPath);
            if (reg != null) {
                try {
                    // A missing value casts to a null int?, and null == 0 is false, so the result
                    // stays true; only a stored 0 means the app has launched before. A non-integer
                    // value throws and is swallowed, which also leaves true.
                    if ((int?)reg.GetValue("FirstLaunch") == 0) {
                        isFirstLaunch = false;
                    }
                    else {
                        isFirstLaunch = true;
                    }
                }
                catch (Exception) {
                }
            }
            return isFirstLaunch;
        }

        /// <summary>
        /// 初回起動記録保存
        /// </summary>
        /// <param name="firstLaunch"></param>
        public void SaveFirstLaunch(Boolean firstLaunch) {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regFirstLaunchPath);
            // Stores 1 for true and 0 for false, which IsFirstLaunch reads back as its own result.
            reg.SetValue("FirstLaunch", firstLaunch ? 1 : 0);
        }

        /// <summary>
        /// ・Preference情報の削除
        /// （Preference情報はツールバーで指定した表示項目を保存）
        /// </summary>
        public void RemovePreferenceData() {
            try {
                Registry.CurrentUser.DeleteSubKeyTree(this.registryPath);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Preference情報の読み込み
        /// </summary>
        /// <param name="vm"></param>
        public void LoadPreferenceData(PCUViewModel vm) {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.registryPath);
            if (reg == null) { return; }

            try {
                // Two default styles appear here: "== 1" gives false when the value is missing,
                // while "== 0 ? false : true" gives true. So a new user sees the thumbnail but
                // neither the values nor the D2X mode.
                Boolean showValues     = ((int?)reg.GetValue("ShowValues") == 1);
                Boolean showThumbnail  = ((int?)reg.GetValue("ShowThumbnail") == 0) ? false : true;
                Boolean showD2XMode    = ((int?)reg.GetValue("ShowD2XMode") == 1);
                vm.Properties.Preferences.IsParametersVisible = showValues;
                vm.Properties.Preferences.IsThumbnailVisible = showThumbnail;
                vm.Properties.Preferences.IsD2XModeVisible = showD2XMode;
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Preference情報の保存
        /// </summary>
        /// <param name="vm"></param>
        public void SavePreferenceData(PCUViewModel vm) {
            // When Preferences is null nothing is written, and stored values are kept.
            if (vm.Properties.Preferences != null) {
                RegistryKey reg;
                reg = Registry.CurrentUser.CreateSubKey(this.registryPath);


                // Each flag is written as 1 or 0 so that LoadPreferenceData's int? comparisons
                // read it back.
                reg.SetValue("ShowValues",         vm.Properties.Preferences.IsParametersVisible ? 1 : 0);
                reg.SetValue("ShowThumbnail",      vm.Properties.Preferences.IsThumbnailVisible ? 1 : 0);
                reg.SetValue("ShowD2XMode",        vm.Properties.Preferences.IsD2XModeVisible ? 1 : 0);
            }
        }

        /// <summary>
        /// ・各ポップアップのサイズ情報の読み込み
        /// （製品一覧ポップアップ／調整操作ポップアップ）
        /// ・画面分割比率の取得
        /// ・調整ツールの展開状況を取得
        /// ・フローティング時の状態を取得
        /// ・最後に書き出した場所を取得
        /// </summary>
        /// <param name="vm"></param>
        public void LoadWindowPosData(PCUViewModel vm) {
            // Main window state is loaded first and in its own try, so a failure there does not
            // stop the rest from loading.
            this.LoadWindowNoResetPosData(vm);

            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowPath);
            try {
                // GetRectInfo returns null when any of the four parts is missing, so a popup with
                // no saved geometry receives null.
                vm.Properties.Preferences.ProductListDialogWindowRect = this.GetRectInfo(reg, "ProductListDialog");
                vm.Properties.Preferences.PreviewAdjustmentWindowRect = this.GetRectInfo(reg, "PreviewAdjustmentWindow");
                vm.Properties.Preferences.PreferenceWindowRect = this.GetRectInfo(reg, "PreferenceWindow");
                vm.Properties.Preferences.ExportFileWindowRect = this.GetRectInfo(reg, "ExportFileWindow");
                vm.Properties.Preferences.FirstPaneCollapsed = ((int?)reg.GetValue("FirstPaneCollapsed") == 1);
                vm.Properties.Preferences.ThirdPaneCollapsed = ((int?)reg.GetValue("ThirdPaneCollapsed") == 1);

                // A collapsed pane always gets width 0 and its stored width is not read, even
                // though SaveWindowPosData keeps writing that width.
                if (vm.Properties.Preferences.FirstPaneCollapsed == false) {
                    vm.Properties.Preferences.FirstPaneWidth = this.GetGridLengthInfo(reg, "FirstPaneWidth", C_FIRSTPANE_DEFAULT);
                } else {
                    vm.Properties.Preferences.FirstPaneWidth = new GridLength(0);
                }
                if (vm.Properties.Preferences.ThirdPaneCollapsed == false) {
                    vm.Properties.Preferences.ThirdPaneWidth = this.GetGridLengthInfo(reg, "ThirdPaneWidth", C_THIRDPANE_DEFAULT);
                } else {
                    vm.Properties.Preferences.ThirdPaneWidth = new GridLength(0);
                }
                vm.Properties.Preferences.SharingFloatingWindowRect = this.GetRectInfo(reg, "SharingFloatingWindow");
                vm.Properties.Preferences.AdjustFloatingWindowRect  = this.GetRectInfo(reg, "AdjustFloatingWindow");
                vm.Properties.Preferences.ToneCurveFloatingWindowRect = this.GetRectInfo(reg, "ToneCurveFloatingWindow");
                vm.Properties.Preferences.HistogramFloatingWindowRect = this.GetRectInfo(reg, "HistogramFloatingWindow");
                vm.Properties.Preferences.SharingFloatingState      = ((int?)reg.GetValue("SharingFloatingState")       == 1);
                vm.Properties.Preferences.AdjustFloatingState       = ((int?)reg.GetValue("AdjustFloatingState")        == 1);
                vm.Properties.Preferences.ToneCurveFloatingState    = ((int?)reg.GetValue("ToneCurveFloatingState")     == 1);
                vm.Properties.Preferences.HistogramFloatingState    = ((int?)reg.GetValue("HistogramFloatingState")     == 1);

                vm.Properties.Preferences.PreviewAdjustExpanded     = ((int?)reg.GetValue("PreviewAdjustExpanded")      == 1);
                // QuickAdjustExpanded and the four Is*Expanded panels default to expanded when
                // their value is missing; the other flags here default to collapsed.
                vm.Properties.Preferences.QuickAdjustExpanded       = ((int?)reg.GetValue("QuickAdjustExpanded")        == 0) ? false : true;
                vm.Properties.Preferences.DetailAdjustExpanded      = ((int?)reg.GetValue("DetailAdjustExpanded")       == 1);
                vm.Properties.IsHistogramExpanded   = ((int?)reg.GetValue("IsHistogramExpanded")    == 0) ? false : true;
                vm.Properties.IsAdjustmentExpanded  = ((int?)reg.GetValue("IsAdjustmentExpanded")   == 0) ? false : true;
                vm.Properties.IsToneCurveExpanded   = ((int?)reg.GetValue("IsToneCurveExpanded")    == 0) ? false : true;
                vm.Properties.IsShareExpanded       = ((int?)reg.GetValue("IsShareExpanded")        == 0) ? false : true;

                vm.Properties.Preferences.LastExportFolderPath      = (string)reg.GetValue("LastExportFolderPath") ?? "";


                String lastOpenImageFolderPath = (string)reg.GetValue("LastOpenImageFolderPath");
                // Falls back to the user's Pictures folder when the stored path is missing, empty
                // or no longer exists on disk.
                if (lastOpenImageFolderPath == null || lastOpenImageFolderPath == "" || !System.IO.Directory.Exists(lastOpenImageFolderPath)) {
                    lastOpenImageFolderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }

                vm.Properties.Preferences.LastOpenImageFolderPath   = lastOpenImageFolderPath;
            }
            catch (Exception exc) {
                // An unexpected type in any value ends loading early, so later properties keep
                // their earlier values; the message is still shown.
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// ・各ポップアップのサイズ情報の保存
        /// （製品一覧ポップアップ／調整操作ポップアップ）
        /// ・画面分割比率の取得
        /// ・調整ツールの展開状況を取得
        /// ・フローティング時の状態を取得
        /// </summary>
        /// <param name="vm"></param>
        public void SaveWindowPosData(PCUViewModel vm) {
            // The main window state goes to the separate WindowStates2 key so that a later
            // RemoveWindowPosData does not erase it.
            this.SaveWindowNoResetPosData(vm);

            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowPath);
            this.SetRectInfo(reg, "ProductListDialog", vm.Properties.Preferences.ProductListDialogWindowRect);
            this.SetRectInfo(reg, "PreviewAdjustmentWindow", vm.Properties.Preferences.PreviewAdjustmentWindowRect);
            this.SetRectInfo(reg, "PreferenceWindow", vm.Properties.Preferences.PreferenceWindowRect);
            this.SetRectInfo(reg, "ExportFileWindow", vm.Properties.Preferences.ExportFileWindowRect);
            // Nullable preference flags are compared with "== true", so null is stored as 0.
            reg.SetValue("FirstPaneCollapsed", (vm.Properties.Preferences.FirstPaneCollapsed == true ? 1 : 0));
            reg.SetValue("ThirdPaneCollapsed", (vm.Properties.Preferences.ThirdPaneCollapsed == true ? 1 : 0));
            // Widths are saved even for collapsed panes; a null GridLength writes nothing and
            // leaves the old value in place.
            this.SetGridLengthInfo(reg, "FirstPaneWidth", vm.Properties.Preferences.FirstPaneWidth);
            this.SetGridLengthInfo(reg, "ThirdPaneWidth", vm.Properties.Preferences.ThirdPaneWidth);
            this.SetRectInfo(reg, "SharingFloatingWindow", vm.Properties.Preferences.SharingFloatingWindowRect);
            this.SetRectInfo(reg, "AdjustFloatingWindow",  vm.Properties.Preferences.AdjustFloatingWindowRect);
            this.SetRectInfo(reg, "ToneCurveFloatingWindow", vm.Properties.Preferences.ToneCurveFloatingWindowRect);
            this.SetRectInfo(reg, "HistogramFloatingWindow", vm.Properties.Preferences.HistogramFloatingWindowRect);
            reg.SetValue("SharingFloatingState",    vm.Properties.Preferences.SharingFloatingState == true ? 1 : 0);
            reg.SetValue("AdjustFloatingState",     vm.Properties.Preferences.AdjustFloatingState == true ? 1 : 0);
            reg.SetValue("ToneCurveFloatingState",  vm.Properties.Preferences.ToneCurveFloatingState == true ? 1 : 0);
            reg.SetValue("HistogramFloatingState",  vm.Properties.Preferences.HistogramFloatingState == true ? 1 : 0);

            reg.SetValue("PreviewAdjustExpanded",      vm.Properties.Preferences.PreviewAdjustExpanded == true ? 1 : 0);
            reg.SetValue("QuickAdjustExpanded",        vm.Properties.Preferences.QuickAdjustExpanded == true ? 1 : 0);
            reg.SetValue("DetailAdjustExpanded",       vm.Properties.Preferences.DetailAdjustExpanded == true ? 1 : 0);
            reg.SetValue("IsHistogramExpanded",        vm.Properties.IsHistogramExpanded ? 1 : 0);
            reg.SetValue("IsAdjustmentExpanded",       vm.Properties.IsAdjustmentExpanded ? 1 : 0);
            reg.SetValue("IsToneCurveExpanded",        vm.Properties.IsToneCurveExpanded ? 1 : 0);
            reg.SetValue("IsShareExpanded",            vm.Properties.IsShareExpanded ? 1 : 0);

            // SetValue throws on a null value, so these two paths must be non-null when saving.
            reg.SetValue("LastExportFolderPath", vm.Properties.Preferences.LastExportFolderPath);
            reg.SetValue("LastOpenImageFolderPath", vm.Properties.Preferences.LastOpenImageFolderPath);
        }

        /// <summary>
        /// ・ポップアップのサイズ情報の削除
        /// </summary>
        public void RemoveWindowPosData() {
            try {
                Registry.CurrentUser.DeleteSubKeyTree(this.regWindowPath);
            }
            catch (Exception) {
            }
        }


        /// <summary>
        /// ・各ポップアップのサイズ情報の読み込み
        /// （製品一覧ポップアップ／調整操作ポップアップ）
        /// </summary>
        /// <param name="vm"></param>
        public void LoadWindowNoResetPosData(PCUViewModel vm) {
            // This key holds only the main window state and is never cleared by
            // RemoveWindowPosData.
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowNoResetPath);
            try {
                vm.Properties.Preferences.IsMainWindowMaximized = ((int?)reg.GetValue("IsMainWindowMaximized") == 1);
                // A null result means that at least one of the four MainWindow parts is missing.
                vm.Properties.Preferences.MainWindowRect = this.GetRectInfo(reg, "MainWindow");
            }
            catch (Exception exc) {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// ・各ポップアップのサイズ情報の保存
        /// （製品一覧ポップアップ／調整操作ポップアップ）
        /// </summary>
        /// <param name="vm"></param>
        public void SaveWindowNoResetPosData(PCUViewModel vm) {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowNoResetPath);
            // Height and width are skipped by SetRectInfo when NaN; GetRectInfo then returns null
            // for the whole rectangle.
            reg.SetValue("IsMainWindowMaximized", vm.Properties.Preferences.IsMainWindowMaximized ? 1 : 0);
            this.SetRectInfo(reg, "MainWindow", vm.Properties.Preferences.MainWindowRect);
        }

        /// <summary>
        /// ・ポップアップのサイズ情報の削除
        /// </summary>
        public void RemoveWindowNoResetPosData() {
            try {
                Registry.CurrentUser.DeleteSubKeyTree(this.regWindowNoResetPath);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// ・PreviewImageに編集した項目（露出、WB（手動）、アクティブD-Lighting）の保存
        /// </summary>
        /// <param name="vm"></param>
        public void SavePreviewAdjustment(PCUViewModel vm) {
            // Written into WindowStates, so RemoveWindowPosData also discards the saved
            // adjustment.
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowPath);
            reg.SetValue("LastPreviewAdjustment_Exposure",        vm.Properties.PreviewAdjustment.Exposure.CurrentValue);
            reg.SetValue("LastPreviewAdjustment_WhiteBalance",    vm.Properties.PreviewAdjustment.WhiteBalance);
            reg.SetValue("LastPreviewAdjustment_WhiteBalance_Temperature", vm.Properties.PreviewAdjustment.WhiteBalance_Temperature.CurrentValue);
            reg.SetValue("LastPreviewAdjustment_WhiteBalance_Tint",        vm.Properties.PreviewAdjustment.WhiteBalance_Tint.CurrentValue);
            reg.SetValue("LastPreviewAdjustment_ADL",             vm.Properties.PreviewAdjustment.ActiveDLighting);
        }

        /// <summary>
        /// ・PreviewImageに編集した項目（露出、WB（手動）、アクティブD-Lighting）の読み込み
        /// </summary>
        /// <param name="vm"></param>
        public void LoadPreviewAdjustment(PCUViewModel vm) {
            // OpenSubKey returns null when the key does not exist; the GetValue calls below then
            // throw, the exception is swallowed, and the current adjustment is kept.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(this.regWindowPath);
            // 一回も調整していないなどで、前回に調整した値がなかったら、終了
            try {
                // All five values must be present. If any one is missing, no partial restore is
                // done.
                if (reg.GetValue("LastPreviewAdjustment_Exposure") == null ||
                    reg.GetValue("LastPreviewAdjustment_WhiteBalance") == null ||
                    reg.GetValue("LastPreviewAdjustment_WhiteBalance_Temperature") == null ||
                    reg.GetValue("LastPreviewAdjustment_WhiteBalance_Tint") == null ||
                    reg.GetValue("LastPreviewAdjustment_ADL") == null) {
                    return;
                }

                // 前回に調整した値があったら、復元する
                PreviewAdjustmentParameters clone = new PreviewAdjustmentParameters();
                // The parameter objects are copied with CloneValue before their CurrentValue is
                // overwritten, so the objects held by the current adjustment are not changed.
                clone.Exposure                  = vm.Properties.PreviewAdjustment.Exposure.CloneValue();
                clone.WhiteBalance_Temperature  = vm.Properties.PreviewAdjustment.WhiteBalance_Temperature.CloneValue();
                clone.WhiteBalance_Tint         = vm.Properties.PreviewAdjustment.WhiteBalance_Tint.CloneValue();
                clone.Exposure.CurrentValue   = Convert.ToDouble(reg.GetValue("LastPreviewAdjustment_Exposure"));
                clone.WhiteBalance            = Convert.ToInt32(reg.GetValue("LastPreviewAdjustment_WhiteBalance"));
                clone.WhiteBalance_Temperature.CurrentValue 
                                              = Convert.ToDouble(reg.GetValue("LastPreviewAdjustment_WhiteBalance_Temperature"));
                clone.WhiteBalance_Tint.CurrentValue       
                                              = Convert.ToDouble(reg.GetValue("LastPreviewAdjustment_WhiteBalance_Tint"));
                clone.ActiveDLighting         = Convert.ToInt32(reg.GetValue("LastPreviewAdjustment_ADL"));
                // The rotation is taken from the current adjustment rather than from the registry;
                // it is never saved by SavePreviewAdjustment.
                clone.PreviewRotationDegree   = vm.Properties.PreviewAdjustment.PreviewRotationDegree;   // 過度なまわしたときだけ、使用するものなので、引き継がないでおく

                // The new object replaces the old one before handlers are attached, so the view
                // model reacts to the changes on the adjustment it now holds.
                vm.Properties.PreviewAdjustment = clone;

                vm.AddEventHandler(clone);
            }
            catch (Exception) {
            }
        }



        public void SaveControlStateData(PCUViewModel vm) {
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(this.regWindowPath);
            // Enum values are stored as integers and are unboxed directly back to the enum type in
            // LoadControlStateData.
            reg.SetValue("PicconDisplayMode", Convert.ToInt32(vm.Properties.PicconDisplayMode));
            reg.SetValue("PicconSortKey", vm.Properties.PicconSortKey);
            reg.SetValue("PicconSortDirection", vm.Properties.PicconSortDirection == ListSortDirection.Ascending ? C_SORT_ASC : C_SORT_DESC);

            reg.SetValue("ImageFilePath", vm.Properties.ImageFilePath);
            reg.SetValue("PreviewMode", (int)vm.Properties.PreviewMode);
            reg.SetValue("ApplyPreview", vm.Properties.ApplyPreview ? 1 : 0);
            reg.SetValue("IsHistogramVisible", vm.Properties.IsHistogramVisible ? 1 : 0);
            reg.SetValue("IsShareVisible", vm.Properties.IsShareVisible ? 1 : 0);
            // CurrentProduct must be non-null; the name is later matched against
            // UserProductListForSelect when loading.
            reg.SetValue("SelectedProduct", vm.Properties.CurrentProduct.ProductName);

            reg.SetValue("HistogramDispMode", (int)vm.Properties.HistogramDispMode);
            reg.SetValue("PreviewDoubledModeCompareTarget", (int)vm.Properties.PreviewDoubledModeCompareTarget);
        }

        public void LoadControlStateData(PCUViewModel vm) {
            // OpenSubKey returns null when WindowStates does not exist, and the GetValue calls
            // below are not inside a try.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(this.regWindowPath);

            // A stored DWORD unboxes to the enum because its underlying type is int; when the
            // value is missing, Simple is used.
            vm.Properties.PicconDisplayMode = (View.DisplayMode)(reg.GetValue("PicconDisplayMode") ?? View.DisplayMode.Simple);
            vm.Properties.PicconSortKey = (string)reg.GetValue("PicconSortKey") ?? "";
            int? sortdir = (int?)reg.GetValue("PicconSortDirection");
            // Any stored value other than 0 counts as descending.
            if (sortdir == null || sortdir == C_SORT_ASC) {
                vm.Properties.PicconSortDirection = ListSortDirection.Ascending;
            }
            else {
                vm.Properties.PicconSortDirection = ListSortDirection.Descending;
            }
            
            // Startup-image selection runs here with isInitialize true, so it checks whether the
            // last viewed file still exists.
            this.GetLoadingImageInfo(vm, true);

            vm.Properties.PreviewMode = (View.MainWindowPreviewPanel.PreviewMode)(reg.GetValue("PreviewMode") ?? View.MainWindowPreviewPanel.PreviewMode.Single);
            vm.Properties.ApplyPreview = ((int?)reg.GetValue("ApplyPreview") == 0) ? false : true;
            vm.Properties.IsHistogramVisible = ((int?)reg.GetValue("IsHistogramVisible") == 1) ? true : false;
            vm.Properties.IsShareVisible = ((int?)reg.GetValue("IsShareVisible") == 0) ? false : true;
            String productString = (string)reg.GetValue("SelectedProduct");

            // Restores the product by matching its name and takes the first match; when nothing
            // matches, CurrentProduct is left unchanged.
            List<ProductInfo> prodList = vm.Properties.UserProductListForSelect.Where(p => p != null && p.ProductName == productString).ToList();
            if (prodList.Count != 0) {
                vm.Properties.CurrentProduct = prodList[0];
            }

            // Missing values fall back to RGB for the histogram and BeforeAdjust for the compare
            // target.
            vm.Properties.HistogramDispMode = (View.HistogramView.HistogramDisplayMode)(reg.GetValue("HistogramDispMode") ?? View.HistogramView.HistogramDisplayMode.RGB);
            vm.Properties.PreviewDoubledModeCompareTarget = (View.MainWindowPreviewPanel.CompareTarget)(reg.GetValue("PreviewDoubledModeCompareTarget") ?? View.MainWindowPreviewPanel.CompareTarget.BeforeAdjust);
        }

        /// <summary>
        /// Chooses the image to load: first a DefaultFile handed over through the shared key, then
        /// the ImageFilePath saved by SaveControlStateData, and otherwise the built-in default
        /// image. The choice is kept in setFile, while ImageFilePath is first set to the default
        /// image; the load request goes into LoadingImageFilePath. For example, on a fresh profile
        /// both sources are empty, so setFile becomes the default image and it is requested because
        /// the previous path differs.
        /// </summary>
        public void GetLoadingImageInfo(PCUViewModel vm, bool isInitialize) {
            RegistryKey reg      = Registry.CurrentUser.OpenSubKey(this.regWindowPath);
            RegistryKey regPrvw  = null;
            vm.Properties.IsDisplayingLoadImageError = false;

            String defaultImagePath = PreferenceData.defaultImagePath();
            String defaultFile   = "";
            // Captured before any branch changes ImageFilePath, so the comparison below is made
            // against the path shown before this call.
            String beforeLoadingImageFilePath = vm.Properties.ImageFilePath;
            
            //アプリケーションのpreviewImageが起動
            try {
                regPrvw = Registry.CurrentUser.CreateSubKey(this.regDefaultFilePath);
                if (regPrvw != null) {
                    defaultFile = (string)regPrvw.GetValue("DefaultFile") ?? "";
                    // Blanks DefaultFile right after reading it, so a handed-over file is opened
                    // only once and later calls fall through to the saved path.
                    regPrvw.SetValue("DefaultFile", "");
                }
            }
            catch (Exception) {
                System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_PREVIEW_IMAGE_PATH_NOTFOUND"), App.GetLang().GetLocalizedString("IDS_PCU_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
            //Viewerで保存されたファイルパスを取得
            //これが取れない場合は、さっきのアプリケーションのパスを取得
            String viewerFile = (string)reg.GetValue("ImageFilePath") ?? "";
            String setFile = "";
            // DefaultFile takes priority whenever it is non-empty, even if a saved path exists.
            if (defaultFile == "" && viewerFile == "") {
                vm.Properties.ImageFilePath = defaultImagePath;
                setFile = defaultImagePath;
            }
            else if (defaultFile != "") {
                if (!File.Exists(defaultFile)) {
                    MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_FILE_NOT_FOUND"), App.GetLang().GetLocalizedString("IDS_PCU_ERROR"), MessageBoxButton.OK, MessageBoxImage.Error);
                    vm.Properties.ImageFilePath = defaultImagePath;
                    setFile = defaultImagePath;
                }
                else {
                    vm.Properties.ImageFilePath = defaultImagePath;
                    setFile = defaultFile;
                    // The preview adjustment is not recovered when the image comes from
                    // DefaultFile.
                    vm.Properties.NeedsRecoverPreviewAdjustment = false;        // previewImageから起動した場合は画像を変更しているわけではないので、決められた処理は行わない
                }
            }
            else if (viewerFile != "") {        // 終了で以下を通る
                if (isInitialize) {            // ここで存在確認をする

                    if (!File.Exists(viewerFile)) {         // 最後に表示していた画像がなくなっていたら
                        // A vanished last image falls back to the default image, marks the path
                        // invalid, and skips adjustment recovery.
                        vm.Properties.NeedsRecoverPreviewAdjustment = false;
                        vm.Properties.ImageFilePath = defaultImagePath;
                        setFile = defaultImagePath;
                        vm.Properties.IsInvalidImageFilePath = true;
                    }
                    else {
                        // The last image still exists, so it is reopened and its saved preview
                        // adjustment is marked for recovery.
                        vm.Properties.NeedsRecoverPreviewAdjustment = true;
                        vm.Properties.ImageFilePath = defaultImagePath;
                        setFile = viewerFile;
                    }
                }
            }

            // A load is requested only when none is pending and the chosen file differs from the
            // one shown before, so the same path is not requested twice.
            if (vm.Properties.LoadingImageFilePath == null || vm.Properties.LoadingImageFilePath == "") {
                if (beforeLoadingImageFilePath != setFile) {
                    vm.Properties.LoadingImageFilePath = setFile;
                }
            }
            else {
                // A load is already pending. If the saved file exists it becomes ImageFilePath
                // again, and either existing file clears the invalid flag.
                if (File.Exists(viewerFile)) {
                    vm.Properties.ImageFilePath = viewerFile;
                    vm.Properties.IsInvalidImageFilePath = false;
                }
                
                if (File.Exists(vm.Properties.LoadingImageFilePath)) {
                    vm.Properties.IsInvalidImageFilePath = false;
                }

                // 1. アプリから指定時には前回までの番号の情報自体が消されて、
                // 2. 初期起動時にはこれが呼ばれるときには、そもそも後々で復元しないといけないので、ここでは復元しない
                vm.Properties.NeedsRecoverPreviewAdjustment = false;
            }
        }

        private void SetGridLengthInfo(RegistryKey reg, string valKey, GridLength? grid) {
            if (grid != null) {
                // GridLength text has the form "Auto", "*", "2.5*" or a plain pixel number, which
                // GetGridLengthInfo parses back.
                reg.SetValue(valKey, grid.ToString());
            }
        }

        /// <summary>
        /// Parses the stored text with the invariant culture: "*" gives 1 star, "1.5*" gives 1.5
        /// star, "Auto" gives Auto, and "256" gives 256 pixels. A missing value gives defaultValue
        /// in pixels, and text that does not parse throws to the caller.
        /// </summary>
        private GridLength? GetGridLengthInfo(RegistryKey reg, string valKey, double defaultValue) {
            var val = (string)reg.GetValue(valKey);
            if (val == null) {
                return new GridLength(defaultValue, GridUnitType.Pixel);
            }
            else {
                //"Auto" or "xx*" or "xx"を判定して、復元
                if (val.Contains("*")) {
                    if (val == "*") {
                        return new GridLength(1, GridUnitType.Star);
                    }
                    else {
                        return new GridLength(Convert.ToDouble(val.Replace("*", ""), CultureInfo.InvariantCulture), GridUnitType.Star);
                    }
                }
                else if (val == "Auto") {
                    return GridLength.Auto;
                }
                else {
                    return new GridLength(Convert.ToDouble(val, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Coordinates are cut to whole numbers, so Left 10.7 and Top 20.2 are stored as 10 and 20.
        /// NaN width or height is not written, but Top and Left always are.
        /// </summary>
        private void SetRectInfo(RegistryKey reg, string val, Rect? rect) {
            if (rect != null) {
                reg.SetValue(val + "Top", (int)((Rect)rect).Top);
                reg.SetValue(val + "Left", (int)((Rect)rect).Left);
                if (!Double.IsNaN(((Rect)rect).Width)) {
                    reg.SetValue(val + "Width", (int)((Rect)rect).Width);
                }
                if (!Double.IsNaN(((Rect)rect).Height)) {
                    reg.SetValue(val + "Height", (int)((Rect)rect).Height);
                }
            }
        }

        /// <summary>
        /// Unboxing a missing value throws, and the catch turns that into null, so a partly stored
        /// rectangle is treated as absent. For example, if Width was skipped as NaN, the whole
        /// rectangle comes back null.
        /// </summary>
        private Rect? GetRectInfo(RegistryKey reg, string val) {
            try {
                int top = (int)reg.GetValue(val + "Top");
                int left = (int)reg.GetValue(val + "Left");
                int width = (int)reg.GetValue(val + "Width");
                int height = (int)reg.GetValue(val + "Height");
                return new Rect(left, top, width, height);
            }
            catch {
                return null;
            }
        }
    }
}
