/*
 * Dialog that exports the selected picture controls to a file in a chosen folder. The constructor
 * makes the main window its owner and restores the last saved position and size. Initialize reads
 * the view model from DataContext, so it must run after that is set; it fills in the folder, the
 * file name and the comment. Write_Button_Click completes the file name and passes the folder,
 * name and comment to the view model's ExportPicconFile command; DialogResult reports whether the
 * command ran. Every move or resize stores the window rectangle back into preferences.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.Linq;
using System.Windows.Forms;


namespace PictureControlUtility2.View
{
    /// <summary>
    /// FileExportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FileExportWindow : Window
    {
        public FileExportWindow()
        {
            InitializeComponent();

            //親ウインドウを設定
            this.Owner =  App.AppMainWindow;

            //位置の指定がある場合は設定する
            PCUViewModel vm = App.AppMainWindow.DataContext as PCUViewModel;
            // ExportFileWindowRect is nullable; when it is null, the window keeps its default
            // placement.
            if(vm.Properties.Preferences.ExportFileWindowRect != null)
            {
                this.Left   = vm.Properties.Preferences.ExportFileWindowRect.Value.Left;
                this.Top    = vm.Properties.Preferences.ExportFileWindowRect.Value.Top;
                this.Width  = vm.Properties.Preferences.ExportFileWindowRect.Value.Width;
                this.Height = vm.Properties.Preferences.ExportFileWindowRect.Value.Height;
            }
        }

        public void Initialize()
        {
            // Folder設定
            PCUViewModel vm = this.DataContext as PCUViewModel;

            this.TextFolder.Text = vm.Properties.Preferences.LastExportFolderPath;
            // A null or empty last folder falls back to the user's documents folder
            // (SpecialFolder.Personal).
            if (this.TextFolder.Text == null || this.TextFolder.Text == "")
            {
                this.TextFolder.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // File設定

            // 複数選択時
            if (vm.Properties.SelectedPictureControlIDList.Count > 1)
            {
                //L Vコメントが保存可能な選択項目があるか調べる
                bool commentEnabled = false;
                // Each selected ID is looked up in PictureControlList, and the first match's saved
                // version decides. Version 2, or version 0 while CurrentPicConVersion is 2, allows
                // a comment, and one such item is enough to stop the search. IDs with no match are
                // skipped.
                foreach (int picconid in vm.Properties.SelectedPictureControlIDList)
                {
                    var versions = vm.Properties.PictureControlList.Where(p => p.PicconID == picconid).Select(p => p.SavedPictureControlVersion).ToList();
                    if (versions.Count > 0)
                    {
                        if (versions.First() == 2 || (versions.First() == 0 && vm.Properties.CurrentPicConVersion == 2))
                        {
                            commentEnabled = true;
                            break;
                        }
                    }
                }

                TextComment.IsEnabled = commentEnabled;


                // The file name box is unused for a multiple selection; OK still needs the folder
                // to exist.
                this.TextFile.IsEnabled = false;
                Write_Button_Check();
                return;
            }


            //1項目選択時

            string filepath = "";
            // A null name leaves only the extension as the file name; otherwise characters not
            // allowed in file names are replaced.
            if (vm.Properties.PictureControlParameters.Name != null)
                filepath = PCUHelper.ReplaceInvalidFileChar(vm.Properties.PictureControlParameters.Name);

            // バージョン情報

            int version = 0;

            // Base picture controls use the current format version; others use the version they
            // were saved with.
            if (vm.Properties.PictureControlParameters.IsBasePiccon)
            {
                version = vm.Properties.CurrentPicConVersion;
            }
            else
            {
                version = vm.Properties.PictureControlParameters.SavedPictureControlVersion;
            }



            // Version 1 means .NCP with the comment box disabled; any other value, including 0,
            // means .NP2 with the existing comment preloaded. For example, an item saved as
            // version 1 and named Portrait gives Portrait.NCP.
            if (version == 1)
            {
                filepath += ".NCP";
                TextComment.IsEnabled = false;
            }
            else
            {
                filepath += ".NP2";

                TextComment.Text = vm.Properties.PictureControlParameters.Comment;
            }

            this.TextFile.Text = filepath;
        }

        //保存ボタンの有効状態を更新する
        void Write_Button_Check()
        {
            // The Write button needs a file name that passes CheckValidFileChar and a folder that
            // exists on disk at the moment of the check.
            bool fileOK = PCUHelper.CheckValidFileChar(this.TextFile.Text);
            bool folderOK = System.IO.Directory.Exists(this.TextFolder.Text);

            if (fileOK && folderOK)
            {
                this.WriteButton.IsEnabled = true;
            }
            else
            {
                this.WriteButton.IsEnabled = false;
            }
        }

        //フォルダ選択
        private void FolderOpen_Button_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog cofd = new FolderBrowserDialog();

            //System.Windows.Forms.FolderBrowserDialogクラスのRootFolder
            //プロパティにデスクトップを表すSpecialFolder.Desktopを設定
            //デフォルトでDesktopなので設定しなくてもいい
            cofd.RootFolder = System.Environment.SpecialFolder.Desktop;
            //□フォルダを作成するボタンを表示する（デフォルトでTrue）
            if (System.IO.Directory.Exists(this.TextFolder.Text))
            {
                // The dialog starts at the current folder only if that folder still exists.
                cofd.SelectedPath = this.TextFolder.Text;
            }
            cofd.ShowNewFolderButton = true;
            //ダイアログを表示する
            System.Windows.Forms.DialogResult dr = cofd.ShowDialog(null);
            //OKボタンがクリックされたとき
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                //選択されたフォルダを取得する
                String selectedPath = cofd.SelectedPath;
                this.TextFolder.Text = selectedPath;
            }
        }

        // ファイル名入力時の文字制限
        private void TextFile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // ValidFilenameChars
            var validFile = PCUHelper.CheckValidFileChar(e.Text);

            // Typed characters rejected by CheckValidFileChar are discarded before they reach the
            // box. Text that gets in by other means is still checked by Write_Button_Check on
            // every change.
            if (!validFile)
            {
                e.Handled = true;
            }
        }


        private void TextFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ファイル名入力で
            //バリデーションチェック
            Write_Button_Check();
        }

        //保存実行
        private void Write_Button_Click(object sender, RoutedEventArgs e)
        {
            //最終的に使用している文字列を取得する
            TextFile.Text = TextFile.Text.Trim();

            PCUViewModel vm = this.DataContext as PCUViewModel;

            // The extension is chosen as in Initialize: base items use CurrentPicConVersion and
            // others their saved version, with 1 giving .NCP and any other value .NP2.
            string extension = vm.Properties.PictureControlParameters.SavedPictureControlVersion == 1 ? ".NCP" : ".NP2";

            if(vm.Properties.PictureControlParameters.IsBasePiccon)
            {
                extension = vm.Properties.CurrentPicConVersion == 1 ? ".NCP" : ".NP2";
            }

            // The extension is appended only if missing, compared without regard to case. For a
            // version-1 item, "Portrait.ncp" is kept as typed, while "Portrait" becomes
            // "Portrait.NCP".
            if (!TextFile.Text.EndsWith(extension,StringComparison.OrdinalIgnoreCase))
                TextFile.Text += extension;

            var arg = new PCUViewModel.ExportPicconFileArg();

            arg.TargetFolderPath = this.TextFolder.Text;
            arg.Comment = this.TextComment.Text;
            arg.FileName = this.TextFile.Text;

            // If the command rejects the argument, the dialog closes with false and nothing is
            // exported.
            if (vm.ExportPicconFile.CanExecute(arg))
            {
                vm.ExportPicconFile.Execute(arg);
                // Setting DialogResult closes a window that was opened with ShowDialog.
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            //ウインドウの位置と大きさを記憶する
            Rect rect = new Rect(this.Left, this.Top, this.Width, this.Height);
            PCUViewModel vm = this.DataContext as PCUViewModel;
            // Saved on every move, so the last rectangle before closing is what the constructor
            // restores next time.
            vm.Properties.Preferences.ExportFileWindowRect = rect;
        }

        private void rootWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //ウインドウの位置と大きさを記憶する
            Rect rect = new Rect(this.Left, this.Top, this.Width, this.Height);
            PCUViewModel vm = this.DataContext as PCUViewModel;
            // Saved on every resize as well, using Width and Height rather than the actual size.
            vm.Properties.Preferences.ExportFileWindowRect = rect;
        }
    }
}
