/*
 * Implements every ICommand the main window binds to. Each is a lazily created DelegateCommand
 * whose Execute and CanExecute handlers follow it. Most handlers do little work themselves: they
 * set values on Properties or queue a ThreadControl.JobType, and the worker or
 * OnRenderingParameterChanged does the rest. Init must run first: until it sets isInitCompleted,
 * Init.CanExecute stays true, and other code reads that as "not ready". Commands that leave or
 * replace the current piccon call ConfirmSave first. The save-as-new and import paths keep the
 * count of distinct custom piccons within PICCONDATA_MAXCOUNT.
 */
namespace PictureControlUtility2
{
    using System.Windows.Input;

    using System;
    using System.Linq;
    using System.Diagnostics;
    using System.ComponentModel;
    using PictureControlUtility2.View;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Reflection;
    using System.Text;

    using System.IO;

    using Microsoft.Win32;

    using pcu;
    using System.Windows;

    partial class PCUViewModel : PropertyBase
    {
        /// <summary>
        /// Built on first read and cached in _init, so every caller gets the same DelegateCommand.
        /// The same lazy pattern repeats for every command property below.
        /// </summary>
        public ICommand Init
        {
            get
            {
                if (_init == null)
                {
                    _init = new DelegateCommand()
                    {
                        ExecuteHandler = InitCommandExecute,
                        CanExecuteHandler = InitCommandCanExecute
                    };
                }
                return _init;
            }
        }

        /// <summary>
        /// Startup sequence. m_threadControl.Init must receive this view model before any AddTask
        /// call. The stored piccon list is requested first, so the worker can fill
        /// PictureControlList while the product lists and preferences load on this thread.
        /// </summary>
        private void InitCommandExecute(object o)
        {
            PreferenceManager pm = new PreferenceManager();

            // Init comes before the first AddTask, so the controller has its view model before it
            // takes any job.
            m_threadControl.Init(this);
            m_threadControl.AddTask(ThreadControl.JobType.GetStoredPictureControlList);

            // Both product lists are read through ProductListManager; the user list comes from the
            // registry.
            this.Properties.AllProductList = m_productListManager.GetAllProductList();
            this.Properties.UserProductList = m_productListManager.GetUserProductListFromRegistry();

            // Preferences and control state are loaded into Properties before the wait below,
            // while Init.CanExecute is still true. Any LoadingImageFilePath change made here is
            // therefore ignored by OnRenderingParameterChanged.
            pm.LoadPreferenceData(this);//ここですべてのPreferenceをPrpertiesにいれてくれる。
            pm.LoadControlStateData(this);

            // wait until timing of PictureControlList loading process had completed
            while (this.Properties.PictureControlList.Count == 0)
            {
                // Polls every 10 ms with no timeout, so the loop keeps spinning while the list
                // stays empty. The dispatcher is pumped on each pass, because the worker fills the
                // list through this (UI) thread and waits for it.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                System.Threading.Thread.Sleep(10);
            }

            // PCUが開いた時点で、Initの設定の読みこみが完了。
            isInitCompleted = true;

            // importing piccon file process
            if (this.Properties.PicconFilePathList != null && ImportFile.CanExecute(this.Properties.PicconFilePathList))
            {
                // Import waits until isInitCompleted is set, because ImportFileCommandCanExecute
                // refuses while Init can still execute. Routing the paths through ImportFile
                // applies the same ConfirmSave prompt, count limits and file-existence checks as a
                // user import.
                ImportFile.Execute(this.Properties.PicconFilePathList);
            }


            // Sometimes the saved image path don't exist.             

            if (this.Properties.LoadingImageFilePath != null && this.Properties.LoadingImageFilePath != "")
            {
                // OnRenderingParameterChanged skips LoadingImageFilePath changes until init has
                // finished. A path already present in Properties at this point is therefore loaded
                // by queuing LoadImageFile here. An empty or null path queues nothing, including
                // the version and ID jobs below.
                m_threadControl.AddTask(ThreadControl.JobType.LoadImageFile);

                if (this.Properties.NeedsRecoverPreviewAdjustment)
                {
                    // When a saved preview adjustment must be recovered, a worker job loads it.
                    // Otherwise handlers are attached to the PreviewAdjustment object as it
                    // stands, so its rotation, exposure and white balance changes reach
                    // OnRenderingParameterChanged.
                    m_threadControl.AddTask(ThreadControl.JobType.LoadSavedPreviewAdjustmentParameters);
                }
                else
                {
                    AddEventHandler(this.Properties.PreviewAdjustment);
                }
                // The flag is cleared once the choice has been made, so code reading it afterwards
                // sees no recovery pending.
                this.Properties.NeedsRecoverPreviewAdjustment = false;

                // SetPicconVersion and SetPicconID are queued only together with an image load,
                // after the preview adjustment step.
                m_threadControl.AddTask(ThreadControl.JobType.SetPicconVersion);
                m_threadControl.AddTask(ThreadControl.JobType.SetPicconID);
            }

            //This is the main window size setting process. This needs to be executed at last.
            m_threadControl.AddTask(ThreadControl.JobType.ActivateApplication);

            if (LaunchMC2Auto.CanExecute(null))
            {
                // Runs only when LaunchMC2AutoCommandCanExecute finds the application path in
                // either registry view. If neither view has the entry, this step is skipped
                // silently.
                LaunchMC2Auto.Execute(null);
            }

            // CloseAppCommandExecute writes SaveFirstLaunch(false) on each orderly close. Here
            // IsFirstLaunch alone decides whether the guide starts, through the same toggle
            // command the menu uses.
            if (pm.IsFirstLaunch())
            {
                // ガイドを開始
                if (StartGuide.CanExecute(null))
                {
                    StartGuide.Execute(null);
                }
            }
        }

        /// <summary>
        /// Returns true only until InitCommandExecute has finished. Other code calls
        /// Init.CanExecute(null) as a "still starting" test: ImportFileCommandCanExecute refuses,
        /// and OnRenderingParameterChanged skips image loads, while it returns true.
        /// </summary>
        private bool InitCommandCanExecute(object o)
        {
            if (!isInitCompleted)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lazily created like Init. The close path has no CanExecute condition.
        /// </summary>
        public ICommand CloseApp
        {
            get
            {
                if (_closeApp == null)
                {
                    _closeApp = new DelegateCommand()
                    {
                        ExecuteHandler = CloseAppCommandExecute,
                        CanExecuteHandler = CloseAppCommandCanExecute
                    };
                }
                return _closeApp;
            }
        }

        /// <summary>
        /// Unsaved changes are offered for saving first. EndThread is awaited so the worker stops
        /// before preferences are written. Environment.Exit then ends the process at once.
        /// </summary>
        private async void CloseAppCommandExecute(object o)
        {
            // ConfirmSave may show the save prompt and the SaveAsNew dialog. It therefore runs
            // first, while the worker is still available to take the save.
            ConfirmSave();
            await m_threadControl.EndThread();

            PreferenceManager pm = new PreferenceManager();
            // Window position, control state and preview adjustment are written by separate
            // PreferenceManager calls. SaveFirstLaunch(false) is written on every orderly close,
            // so IsFirstLaunch no longer starts the guide in Init.
            pm.SaveWindowPosData(this);
            pm.SaveControlStateData(this);
            pm.SavePreviewAdjustment(this);
            pm.SaveFirstLaunch(false);

            Environment.Exit(0);
        }

        private bool CloseAppCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand LoadImage
        {
            get
            {
                if (_loadImage == null)
                {
                    _loadImage = new DelegateCommand()
                    {
                        ExecuteHandler = LoadImageCommandExecute,
                        CanExecuteHandler = LoadImageCommandCanExecute
                    };
                }
                return _loadImage;
            }
        }

        /// <summary>
        /// Only stores the path. The load starts when Properties raises LoadingImageFilePath and
        /// OnRenderingParameterChanged queues LoadImageFile, which it does only after init. A
        /// non-string argument throws InvalidCastException at the cast.
        /// </summary>
        private void LoadImageCommandExecute(object filePath)
        {
            this.Properties.LoadingImageFilePath = (string)filePath;
        }

        private bool LoadImageCommandCanExecute(object filePath)
        {
            return true;
        }

        public ICommand ResetAllParameters
        {
            get
            {
                if (_resetAllParameters == null)
                {
                    _resetAllParameters = new DelegateCommand()
                    {
                        ExecuteHandler = ResetAllParametersCommandExecute,
                        CanExecuteHandler = ResetAllParametersCommandCanExecute
                    };
                }
                return _resetAllParameters;
            }
        }

        /// <summary>
        /// The reset happens only after the user answers Yes to the localized warning, and it runs
        /// as a worker job. The id argument is not read.
        /// </summary>
        private void ResetAllParametersCommandExecute(object id)
        {
            string message = App.GetLang().GetLocalizedString("IDS_PCU_WARNING_RESET_PARAMETERS");
            if (System.Windows.MessageBox.Show(message, App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                m_threadControl.AddTask(ThreadControl.JobType.ResetAllParameters);
            }
        }

        /// <summary>
        /// Enabled only while the loaded parameters are marked modified. EditResetCommandCanExecute
        /// uses the same test, so both menu entries enable together.
        /// </summary>
        private bool ResetAllParametersCommandCanExecute(object o)
        {
            if (this.Properties.PictureControlParameters.IsModified)
            {
                return true;
            }
            return false;
        }

        public ICommand Save
        {
            get
            {
                if (_save == null)
                {
                    _save = new DelegateCommand()
                    {
                        ExecuteHandler = SaveCommandExecute,
                        CanExecuteHandler = SaveCommandCanExecute
                    };
                }
                return _save;
            }
        }

        /// <summary>
        /// showConfirm goes through Convert.ToBoolean. A null argument, as ConfirmSave passes,
        /// gives false and saves without asking. true, or the string "True" from a command
        /// parameter, asks before overwriting the piccon named in the message.
        /// </summary>
        private void SaveCommandExecute(object showConfirm)
        {
            // 上書き保存確認できる場合、上書き保存か聞く。
            bool result = true;
            if (Convert.ToBoolean(showConfirm))
            {
                var message = string.Format(App.GetLang().GetLocalizedString("IDS_PCU_INFO_OVERWRITE_CONFIRMATION_MESSAGE"), this.Properties.PictureControlParameters.Name);
                if (System.Windows.MessageBox.Show(message, App.GetLang().GetLocalizedString("IDS_PCU_INFO_OVERWRITE_CONFIRMATION_TITLE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    result = true;
                }
                else
                {
                    // A No answer saves nothing and leaves IsModified as it was.
                    result = false;
                }
            }

            if (result)
            {
                // IsModified is cleared before the save is handed to the worker. From here on,
                // ConfirmSave and the reset commands treat the piccon as unchanged.
                this.Properties.PictureControlParameters.IsModified = false;
                m_threadControl.Save();
            }

        }

        /// <summary>
        /// Depends only on Properties.CanOverwriteCurrentPiccon. ConfirmSave asks this before
        /// calling Save and otherwise skips the save.
        /// </summary>
        private bool SaveCommandCanExecute(object o)
        {
            // 上書き保存できる条件
            if (this.Properties.CanOverwriteCurrentPiccon)
            {
                return true;
            }
            return false;
        }

        public ICommand SaveAsNew
        {
            get
            {
                if (_saveAsNew == null)
                {
                    _saveAsNew = new DelegateCommand()
                    {
                        ExecuteHandler = SaveAsNewCommandExecute,
                        CanExecuteHandler = SaveAsNewCommandCanExecute
                    };
                }
                return _saveAsNew;
            }
        }

        /// <summary>
        /// Refuses when one more custom piccon would pass PICCONDATA_MAXCOUNT. With 150 distinct
        /// custom IDs, 150 + 1 &gt; 150 shows the over-limit message and returns. With 149, 149 + 1
        /// = 150 passes. The check is skipped while the list is still empty.
        /// </summary>
        private void SaveAsNewCommandExecute(object id)
        {
            if (this.Properties.PictureControlList.Count > 0)
            {
                int distinctPicconCount = GetDistinctPicconCount();
                int savePicconCount = 1;
                if (distinctPicconCount + savePicconCount > PCUViewModel.PICCONDATA_MAXCOUNT)
                {
                    string error = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_IMPORT_OVERLIMIT");
                    System.Windows.MessageBox.Show(App.AppMainWindow
                        , error
                        , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"));
                    return;
                }
            }

            // The dialog binds to this view model. Its NameString and CommentString are read only
            // after it closes with true.
            SaveAsNewWindow td = new SaveAsNewWindow();
            td.DataContext = this;
            bool? result = td.ShowDialog();

            if ((result == true) && (result != null))
            {
                // Cancelling the dialog leaves IsModified as it was. Accepting clears it and hands
                // the entered name and comment to the worker's SaveAsNew.
                this.Properties.PictureControlParameters.IsModified = false;
                m_threadControl.SaveAsNew(td.NameString, td.CommentString);
            }
        }

        /// <summary>
        /// Blocked while an image is loading, before init has finished, when the loaded parameters
        /// are invalid, or when no piccon is loaded (CurrentPictureControlID is -1). ConfirmSave
        /// relies on this too, so a base piccon is not saved as new in these states.
        /// </summary>
        private bool SaveAsNewCommandCanExecute(object o)
        {
            if (this.Properties.IsLoadingImage || !isInitCompleted)
            {
                return false;
            }

            // ロードされているピクチャーコントロールが不正ならばfalse
            if (!this.Properties.PictureControlParameters.IsValidParameters)
            {
                return false;
            }

            if (this.Properties.CurrentPictureControlID == -1)
            {
                return false;
            }

            return true;
        }

        public ICommand Delete
        {
            get
            {
                if (_delete == null)
                {
                    _delete = new DelegateCommand()
                    {
                        ExecuteHandler = DeleteCommandExecute,
                        CanExecuteHandler = DeleteCommandCanExecute
                    };
                }
                return _delete;
            }
        }

        private void DeleteCommandExecute(object id)
        {
            // Deletion runs as a worker job; the argument is not read.
            m_threadControl.AddTask(ThreadControl.JobType.Delete);
        }

        /// <summary>
        /// Enabled when at least one selected ID is 0x01000000 or above. A selection holding only
        /// lower IDs, or an empty selection, disables Delete.
        /// </summary>
        private bool DeleteCommandCanExecute(object o)
        {
            var list = this.Properties.SelectedPictureControlIDList.Where(p => p >= 0x01000000).ToList();
            if (list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts custom piccons by distinct PicconID, so an ID listed twice counts once. Two
        /// custom entries sharing one ID plus a third with another give 2, and base entries are not
        /// counted. This is the figure every limit check compares against PICCONDATA_MAXCOUNT.
        /// </summary>
        public int GetDistinctPicconCount()
        {
            return this.Properties.PictureControlList
            .Where(p => p.IsCustomPiccon)
            .Select(p => p.PicconID).Distinct().Count();
        }

        public ICommand ImportFile
        {
            get
            {
                if (_importFile == null)
                {
                    _importFile = new DelegateCommand()
                    {
                        ExecuteHandler = ImportFileCommandExecute,
                        CanExecuteHandler = ImportFileCommandCanExecute
                    };
                }
                return _importFile;
            }
        }

        /// <summary>
        /// Offers to save the current piccon before importing. A List&lt;string&gt; goes to
        /// ImportFiles and a single string to ImportFile. Any other argument, null included, does
        /// nothing after the prompt.
        /// </summary>
        private void ImportFileCommandExecute(object id)
        {
            ConfirmSave();

            if (id is List<string>)
            {
                this.m_threadControl.ImportFiles((List<string>)id);
            }
            else if (id is string)
            {
                this.m_threadControl.ImportFile((string)id);
            }
        }

        /// <summary>
        /// Checks run in order: init finished, room under PICCONDATA_MAXCOUNT, then every path
        /// exists. A string counts as one file and a list counts by its Count. Both over-limit
        /// cases show their message box from inside this method, so calling CanExecute can itself
        /// show a box.
        /// </summary>
        private bool ImportFileCommandCanExecute(object o)
        {
            if (this.Init.CanExecute(null))
            {
                return false;
            }
            int importPicconFileCount = 1;
            if (o is List<string>)
            {
                importPicconFileCount = ((List<string>)o).Count;
            }


            // The limit is checked only once the piccon list holds entries.
            if (this.Properties.PictureControlList.Count > 0)
            {
                // 読み込んだpiccon数と読み込んだデータ数を測定してる。
                int distinctPicconCount = GetDistinctPicconCount();
                //Info:エラー機能
                if (distinctPicconCount == PICCONDATA_MAXCOUNT)
                {
                    // With 150 distinct custom IDs already present, any import is refused with the
                    // general over-limit text.
                    string error = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_IMPORT_OVERLIMIT");
                    System.Windows.MessageBox.Show(App.AppMainWindow
                        , error
                        , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"));
                    return false;
                }
                else if (distinctPicconCount + importPicconFileCount > PICCONDATA_MAXCOUNT)
                {
                    //Info:エラー機能
                    string error = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_OVERLIMIT");
                    // With partial room, the message receives the file count and the free slots.
                    // For example, 148 loaded and 5 files gives 5 and 2 (150 - 148), and nothing
                    // is imported.
                    System.Windows.MessageBox.Show(App.AppMainWindow
                       , string.Format(error, importPicconFileCount, PICCONDATA_MAXCOUNT - distinctPicconCount)
                       , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"));
                    return false;

                }

            }

            //ファイルがすべて存在するかどうか
            if (o is List<string>)
            {
                // Every listed path must exist, so one missing file refuses the whole list.
                // Arguments that are neither a list nor a string skip this step and return true.
                List<string> imports = (List<string>)o;
                foreach (string path in imports)
                {
                    if (!File.Exists(path))
                    {
                        return false;
                    }
                }
            }
            else if (o is string)
            {
                //引数に指定したパスがすでに存在するかしないか
                if (!File.Exists((string)o))
                {
                    return false;
                }
            }

            return true;
        }

        public ICommand AddNewUserProduct
        {
            get
            {
                if (_addNewUserProduct == null)
                {
                    _addNewUserProduct = new DelegateCommand()
                    {
                        ExecuteHandler = AddNewUserProductCommandExecute,
                        CanExecuteHandler = AddNewUserProductCommandCanExecute
                    };
                }
                return _addNewUserProduct;
            }
        }


        /// <summary>
        /// o is expected to be a ProductInfo. The single item is written to the registry through
        /// ProductListManager, and then the list is read back so UserProductList reflects the
        /// registry.
        /// </summary>
        private void AddNewUserProductCommandExecute(object o)
        {
            ProductInfo pi = o as ProductInfo;
            m_productListManager.AddUserProductListToRegistry(new List<ProductInfo>() { pi });
            ReloadUserProductList();
        }
        private bool AddNewUserProductCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand DeleteUserProduct
        {
            get
            {
                if (_deleteUserProduct == null)
                {
                    _deleteUserProduct = new DelegateCommand()
                    {
                        ExecuteHandler = DeleteUserProductCommandExecute,
                        CanExecuteHandler = DeleteUserProductCommandCanExecute
                    };
                }
                return _deleteUserProduct;
            }
        }

        /// <summary>
        /// Mirrors AddNewUserProductCommandExecute. The one item is removed from the registry, and
        /// the list is then read back and assigned.
        /// </summary>
        private void DeleteUserProductCommandExecute(object o)
        {
            ProductInfo pi = o as ProductInfo;
            m_productListManager.DeleteUserProductFromRegistry(new List<ProductInfo>() { pi });
            ReloadUserProductList();
        }

        /// <summary>
        /// The list read back holds the current product's own object in its place (matched by its
        /// name, type and version): the product combo box keeps it chosen, where a new object
        /// would leave it with none and fall back to the first camera.
        /// </summary>
        private void ReloadUserProductList()
        {
            List<ProductInfo> list = m_productListManager.GetUserProductListFromRegistry();
            ProductInfo current = this.Properties.CurrentProduct;
            // The index is -1 when no product is current or no entry matches all three fields. In
            // that case the list read from the registry is assigned unchanged.
            int i = current == null ? -1 : list.FindIndex(p => p.ProductName == current.ProductName && p.ProductType == current.ProductType && p.PicconVersion == current.PicconVersion);
            if (i >= 0)
            {
                list[i] = current;
            }
            this.Properties.UserProductList = list;
        }

        private bool DeleteUserProductCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand CustomCurveAutoContrast
        {
            get
            {
                if (_customCurveAutoContrast == null)
                {
                    _customCurveAutoContrast = new DelegateCommand()
                    {
                        ExecuteHandler = CustomCurveAutoContrastCommandExecute,
                        CanExecuteHandler = CustomCurveAutoContrastCommandCanExecute
                    };
                }
                return _customCurveAutoContrast;
            }
        }

        /// <summary>
        /// Auto contrast for the custom curve is worked out by the worker job; the command has no
        /// enabling condition.
        /// </summary>
        private void CustomCurveAutoContrastCommandExecute(object o)
        {
            m_threadControl.AddTask(ThreadControl.JobType.SetCustomCurveAutoContrast);
        }

        private bool CustomCurveAutoContrastCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand ResetCustomCurve
        {
            get
            {
                if (_resetCustomCurve == null)
                {
                    _resetCustomCurve = new DelegateCommand()
                    {
                        ExecuteHandler = ResetCurstomCurveCommandExecute,
                        CanExecuteHandler = ResetCustomCurveCommandCanExecute

                    };
                }
                return _resetCustomCurve;
            }
        }

        private void ResetCurstomCurveCommandExecute(object o)
        {
            // The custom curve is reset by the worker's ResetCustomCurve job.
            m_threadControl.AddTask(ThreadControl.JobType.ResetCustomCurve);
        }

        private bool ResetCustomCurveCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand ToneCurvePicker
        {
            get
            {
                if (_toneCurvePicker == null)
                {
                    _toneCurvePicker = new DelegateCommand()
                    {
                        ExecuteHandler = ToneCurvePickerCommandExecute,
                        CanExecuteHandler = ToneCurvePickerCommandCanExecute

                    };
                }
                return _toneCurvePicker;
            }
        }

        private void ToneCurvePickerCommandExecute(object o)
        {
            // The picker runs as a worker job, queued like the other curve commands.
            m_threadControl.AddTask(ThreadControl.JobType.ToneCurvePicker);
        }

        private bool ToneCurvePickerCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand Comment
        {
            get
            {
                if (_comment == null)
                {
                    _comment = new DelegateCommand()
                    {
                        ExecuteHandler = CommentCommandExecute,
                        CanExecuteHandler = CommentCommandCanExecute
                    };
                }
                return _comment;
            }
        }

        /// <summary>
        /// Acts on the list box's selected item, not on the command parameter. The item is scrolled
        /// into view before its ViewPanel starts the comment edit. A selected item that is not a
        /// PictureControlParameters gives a null pcp.
        /// </summary>
        private void CommentCommandExecute(object o)
        {
            object item = App.AppMainWindow.picconList.picconListBox.SelectedItem;
            App.AppMainWindow.picconList.picconListBox.ScrollIntoView(item);

            PictureControlParameters pcp = item as PictureControlParameters;

            PicConItemPanel panel = pcp.ViewPanel;
            panel.doCommentChange();
        }

        /// <summary>
        /// Allowed for at most one selected item, and only while the loaded parameters are a custom
        /// piccon. Base piccons cannot be commented here.
        /// </summary>
        private bool CommentCommandCanExecute(object o)
        {
            if (this.Properties.SelectedPictureControlIDList.Count > 1)
            {
                return false;
            }

            return this.Properties.PictureControlParameters.IsCustomPiccon;
        }

        public ICommand ContextMenuRename
        {
            get
            {
                if (_contextMenuRename == null)
                {
                    _contextMenuRename = new DelegateCommand()
                    {
                        ExecuteHandler = ContextMenuRenameCommandExecute,
                        CanExecuteHandler = ContextMenuRenameCommandCanExecute
                    };
                }
                return _contextMenuRename;
            }
        }

        /// <summary>
        /// Unlike Rename, this edits the item passed in by the context menu, so the renamed item
        /// can differ from the list's current selection.
        /// </summary>
        private void ContextMenuRenameCommandExecute(object o)
        {
            object target = o;
            App.AppMainWindow.picconList.picconListBox.ScrollIntoView(target);

            PictureControlParameters pcp = target as PictureControlParameters;

            PicConItemPanel panel = pcp.ViewPanel;
            panel.doNameChange();
        }

        /// <summary>
        /// Needs the context menu's argument to be a custom PictureControlParameters.
        /// </summary>
        private bool ContextMenuRenameCommandCanExecute(object o)
        {
            PictureControlParameters pcp = o as PictureControlParameters;
            if (o == null)
            {
                return false;
            }

            return pcp.IsCustomPiccon;
        }

        #region Comment

        public ICommand ContextMenuComment
        {
            get
            {
                if (_contextMenuComment == null)
                {
                    _contextMenuComment = new DelegateCommand()
                    {
                        ExecuteHandler = ContextMenuCommentCommandExecute,
                        CanExecuteHandler = ContextMenuCommentCommandCanExecute
                    };
                }
                return _contextMenuComment;
            }
        }

        private void ContextMenuCommentCommandExecute(object o)
        {
            // Same steps as CommentCommandExecute. The context menu's argument is not read, and
            // the selected item is the one edited.
            object item = App.AppMainWindow.picconList.picconListBox.SelectedItem;
            App.AppMainWindow.picconList.picconListBox.ScrollIntoView(item);

            PictureControlParameters pcp = item as PictureControlParameters;

            PicConItemPanel panel = pcp.ViewPanel;
            panel.doCommentChange();
        }

        /// <summary>
        /// Same rule as CommentCommandCanExecute: one selected item at most, and the loaded piccon
        /// must be custom.
        /// </summary>
        private bool ContextMenuCommentCommandCanExecute(object o)
        {
            if (this.Properties.SelectedPictureControlIDList.Count > 1)
            {
                return false;
            }

            return this.Properties.PictureControlParameters.IsCustomPiccon;
        }
        #endregion


        public ICommand Rename
        {
            get
            {
                if (_rename == null)
                {
                    _rename = new DelegateCommand()
                    {
                        ExecuteHandler = RenameCommandExecute,
                        CanExecuteHandler = RenameCommandCanExecute
                    };
                }
                return _rename;
            }
        }

        private void RenameCommandExecute(object o)
        {
            // Same pattern as Comment: the selected item is scrolled into view, and then its
            // ViewPanel starts the name edit.
            object item = App.AppMainWindow.picconList.picconListBox.SelectedItem;
            App.AppMainWindow.picconList.picconListBox.ScrollIntoView(item);

            PictureControlParameters pcp = item as PictureControlParameters;

            PicConItemPanel panel = pcp.ViewPanel;
            panel.doNameChange();
        }

        /// <summary>
        /// One selected item at most, and the loaded piccon must be custom. ContextMenuRename
        /// instead tests the item it is given.
        /// </summary>
        private bool RenameCommandCanExecute(object o)
        {
            if (this.Properties.SelectedPictureControlIDList.Count > 1)
            {
                return false;
            }

            return this.Properties.PictureControlParameters.IsCustomPiccon;
        }

        public ICommand ImportPicconFile
        {
            get
            {
                if (_importPicconFile == null)
                {
                    _importPicconFile = new DelegateCommand()
                    {
                        ExecuteHandler = ImportPicconFileCommandExecute,
                        CanExecuteHandler = ImportPicconFileCommandCanExecute
                    };
                }
                return _importPicconFile;
            }
        }

        /// <summary>
        /// ConfirmSave and a ResetAllParameters job run before the limit check. Both therefore
        /// happen even when the list is already full and the file dialog never opens.
        /// </summary>
        private void ImportPicconFileCommandExecute(object o)
        {
            ConfirmSave();
            m_threadControl.AddTask(ThreadControl.JobType.ResetAllParameters);

            int distinctPicconCount = GetDistinctPicconCount();
            // Uses >= where ImportFileCommandCanExecute tests equality. At 150 or more distinct
            // custom IDs, the dialog is not shown.
            if (distinctPicconCount >= PICCONDATA_MAXCOUNT)
            {
                string error = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_IMPORT_OVERLIMIT");
                System.Windows.MessageBox.Show(App.AppMainWindow
                    , error
                    , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"));
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = "";
            dialog.Multiselect = true;
            dialog.Filter = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_LOAD_FILTER");
            // FilterIndex is 1-based, so 3 selects the third description and pattern pair in the
            // localized filter string.
            dialog.FilterIndex = 3;
            bool? result = dialog.ShowDialog();
            if (result == true && result != null)
            {
                List<string> imports = dialog.FileNames.ToList();

                // The chosen paths go through ImportFile. Its CanExecute repeats the limit check
                // with the real number of files and confirms that each one exists.
                if (this.ImportFile.CanExecute(imports))
                {
                    this.ImportFile.Execute(imports);
                }
            }
        }

        private bool ImportPicconFileCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand OpenExportPicconFileDialog
        {
            get
            {
                if (_openExportPicconFileDialog == null)
                {
                    _openExportPicconFileDialog = new DelegateCommand()
                    {
                        ExecuteHandler = OpenExportPicconFileDialogCommandExecute,
                        CanExecuteHandler = OpenExportPicconFileDialogCommandCanExecute
                    };
                }
                return _openExportPicconFileDialog;
            }
        }

        /// <summary>
        /// Offers to save, has the worker gather the piccon parameters, and then opens the export
        /// window bound to this view model. Initialize is called before the modal dialog opens.
        /// </summary>
        private void OpenExportPicconFileDialogCommandExecute(object o)
        {
            ConfirmSave();
            // すべてのパラメータリストを取得
            m_threadControl.GetPicconParameters();

            FileExportWindow fe = new FileExportWindow();
            fe.DataContext = this;
            fe.Initialize();
            fe.ShowDialog();
        }

        /// <summary>
        /// Blocked while an image is loading, before init, or when the loaded parameters are
        /// invalid.
        /// </summary>
        private bool OpenExportPicconFileDialogCommandCanExecute(object o)
        {
            if (this.Properties.IsLoadingImage || !isInitCompleted)
            {
                return false;
            }

            // ロードされているピクチャーコントロールが不正ならばfalse
            if (!this.Properties.PictureControlParameters.IsValidParameters)
            {
                return false;
            }

            return true;
        }

        public ICommand ExportPicconFile
        {
            get
            {
                if (_exportPicconFile == null)
                {
                    _exportPicconFile = new DelegateCommand()
                    {
                        ExecuteHandler = ExportPicconFileCommandExecute,
                        CanExecuteHandler = ExportPicconFileCommandCanExecute
                    };
                }
                return _exportPicconFile;
            }
        }

        /// <summary>
        /// arg is expected to be an ExportPicconFileArg. One selected piccon is written to the
        /// folder and file name in arg, after asking before an overwrite. Two or more are each
        /// written under their own sanitized names with numbered duplicates. In every case the
        /// folder is remembered at the end.
        /// </summary>
        private void ExportPicconFileCommandExecute(object o)
        {
            CdotNetRomeControl romeControl = App.GetDotNetRomeControl();
            ExportPicconFileArg arg = o as ExportPicconFileArg;

            // 書き出し設定したピクチャーコントロール数
            if (this.Properties.SelectedPictureControlIDList.Count == 1)
            {
                string path = Path.Combine(arg.TargetFolderPath, arg.FileName);
                bool isSavePiccon = true;

                if (System.IO.File.Exists(path))
                {
                    // Cancel keeps the existing file and skips the export. OK lets the export
                    // overwrite it.
                    if (System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_INFO_OVERWRITE_CONFIRM")
                       , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                       , MessageBoxButton.OKCancel
                       , MessageBoxImage.Information)
                       == MessageBoxResult.Cancel)
                    {
                        isSavePiccon = false;
                    }
                }

                if (isSavePiccon)
                {
                    // Base piccons are written in the current piccon version, and other piccons in
                    // the version they were saved in.
                    int version = this.Properties.PictureControlParameters.IsBasePiccon
                        ? this.Properties.CurrentPicConVersion : this.Properties.PictureControlParameters.SavedPictureControlVersion;
                    // Writes the piccon identified by CurrentPictureControlID, passing arg.Comment
                    // as given.
                    PCURESULT exportResult = romeControl.ExportPicconFile(this.Properties.CurrentPictureControlID, version, arg.Comment, path);

                    if (exportResult != PCURESULT.NCC_PARAMETERS_OK)
                    {
                        System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_FILE_WRITEFAILED")
                            , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                            , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
            // 書き出し設定したピクチャーコントロールが2つ以上
            else
            {
                // 書き出し設定したピクチャーコントロールのIDを順番に書き出し
                Trace.WriteLine("count=" + this.Properties.SelectedPictureControlIDList.Count);
                // isExitForEach stops both loops after the first failure or an exhausted duplicate
                // name, so later IDs are not exported. With no selection at all, this loop runs
                // zero times.
                bool isExitForEach = false;
                for (int i = 0; i < this.Properties.SelectedPictureControlIDList.Count; i++)
                {
                    // IDs are exported in selection order, and each is looked up in
                    // PictureControlList.
                    int picconID = this.Properties.SelectedPictureControlIDList[i];
                    Trace.WriteLine("picconID=" + picconID);

                    // 書き出し設定するピクチャーコントロールを検索
                    foreach (PictureControlParameters pcp in this.Properties.PictureControlList)
                    {
                        if (isExitForEach)
                            break;

                        // 書き出し設定するピクチャーコントロールのデータ
                        if (picconID == pcp.PicconID)
                        {
                            // ピクチャーコントロール名（禁則文字を置換）
                            string fileName = PCUHelper.ReplaceInvalidFileChar(pcp.Name);

                            // PCファイルの拡張子を決定

                            string extension = "";
                            string path = "";
                            // Base piccons get NCP when the current version is 1 and NP2
                            // otherwise. Custom piccons keep their own Extension.
                            if (pcp.IsBasePiccon)
                            {
                                extension = (this.Properties.CurrentPicConVersion == 1) ? "NCP" : "NP2";
                            }
                            else
                            {
                                extension = pcp.Extension;
                            }
                            path = Path.Combine(arg.TargetFolderPath, fileName + "." + extension);

                            // ファイル名重複防止
                            int j = 2;
                            // Numbering starts at 2. If "Name.NP2" exists, "Name (2).NP2" is
                            // tried, then (3), and so on up to (99). When (99) also exists, j
                            // reaches 100, the write error is shown, and exporting stops.
                            while (System.IO.File.Exists(path))
                            {
                                if (j > 99)
                                {
                                    System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_FILE_WRITEFAILED")
                                        , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                                        , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    isExitForEach = true;
                                    break;
                                }
                                string fileName2 = fileName + " (" + j + ")";
                                path = Path.Combine(arg.TargetFolderPath, fileName2 + "." + extension);
                                j++;
                            }
                            if (isExitForEach)
                                break;
                            Trace.WriteLine("path=" + path);

                            // A null arg.Comment is passed as an empty string in this branch.
                            string comment = "";
                            if (arg.Comment != null)
                            {
                                comment = arg.Comment;
                            }

                            // Same version rule as the single export: current version for base
                            // piccons, saved version otherwise.
                            int version = pcp.IsBasePiccon ? this.Properties.CurrentPicConVersion : pcp.SavedPictureControlVersion;
                            PCURESULT exportResult = romeControl.ExportPicconFile(picconID, version, comment, path);

                            if (exportResult != PCURESULT.NCC_PARAMETERS_OK)
                            {
                                System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_FILE_WRITEFAILED")
                                    , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                                    , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                isExitForEach = true;
                                break;
                            }
                            // Only the first list entry with this ID is exported, even if the list
                            // holds more.
                            break; // 書き出し設定するピクチャーコントロールのデータが見つかったら終了
                        }
                    }
                    if (isExitForEach)
                        break;
                }
            }
            // Remembered even after a cancel, a failure or an empty selection.
            this.Properties.Preferences.LastExportFolderPath = arg.TargetFolderPath;
        }

        private bool ExportPicconFileCommandCanExecute(object o)
        {
            // ロードされているピクチャーコントロールが不正ならばfalse
            if (!this.Properties.PictureControlParameters.IsValidParameters)
            {
                return false;
            }

            return true;
        }

        public ICommand DoDragOutPicconFile
        {
            get
            {
                if (_doDragOutPicconFile == null)
                {
                    _doDragOutPicconFile = new DelegateCommand()
                    {
                        ExecuteHandler = DoDragOutPicconFileCommandExecute,
                        CanExecuteHandler = DoDragOutPicconFileCommandCanExecute
                    };
                }
                return _doDragOutPicconFile;
            }
        }

        /// <summary>
        /// Writes each dragged piccon into a temp folder and then starts a file drag of those
        /// copies. DoDragDrop blocks until the drag ends, so the cancel handler is attached only
        /// for that span. A null or non-list argument leaves list null.
        /// </summary>
        private void DoDragOutPicconFileCommandExecute(object o)
        {
            CdotNetRomeControl romeControl = App.GetDotNetRomeControl();
            List<PictureControlParameters> list = o as List<PictureControlParameters>;
            StringCollection files = new StringCollection();

            // ドラッグアンドドロップで出力する前にtempフォルダ内にあるファイルを全削除
            string dragOutTempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), App.DragDropTempFolderName);
            // CreateDirectory does nothing when the folder already exists. The files left there by
            // an earlier drag are deleted next, so only this drag's copies are offered. Subfolders
            // are not touched.
            System.IO.Directory.CreateDirectory(dragOutTempPath);

            // フォルダ内にあるファイルを削除する
            string[] tempFilesPath = System.IO.Directory.GetFiles(dragOutTempPath);
            foreach (string filePath in tempFilesPath)
            {
                System.IO.File.Delete(filePath);
            }

            foreach (PictureControlParameters p in list)
            {
                // ピクチャーコントロール名（禁則文字を置換）
                string fileName = PCUHelper.ReplaceInvalidFileChar(p.Name);

                // ファイル名重複防止
                string drop_path = System.IO.Path.Combine(dragOutTempPath, fileName + "." + p.Extension);
                // The folder was just emptied, so clashes only come from dragged piccons with the
                // same sanitized name. The second one becomes "Name-01.NCP" and a third
                // "Name-02.NCP", with the number padded to two digits by {1:00}.
                int k = 1;
                while (System.IO.File.Exists(drop_path))
                {
                    drop_path = System.IO.Path.Combine(dragOutTempPath, string.Format("{0}-{1:00}.{2}", fileName, k, p.Extension));
                    k++;
                }

                // ベースピクチャーコントロールは現在のバージョンで書き出す
                int version = p.IsBasePiccon ? this.Properties.CurrentPicConVersion : p.SavedPictureControlVersion;

                // A null comment is written as an empty string. A failed write is reported and
                // nothing is dragged.
                if (romeControl.ExportPicconFile(p.PicconID, version, p.Comment ?? "", drop_path) != PCURESULT.NCC_PARAMETERS_OK)
                {
                    PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_FILE_WRITEFAILED", "IDS_PCU_ERROR", MessageBoxImage.Error);
                    return;
                }
                files.Add(drop_path);
            }

            // The drop list is built only when every export succeeded, and Move is the only effect
            // offered.
            DataObject data = new DataObject();
            data.SetFileDropList(files);

            // The handler is added just before the blocking DoDragDrop and removed right after it.
            DragDrop.AddQueryContinueDragHandler(App.AppMainWindow, QueryContinueDragHandler);
            DragDrop.DoDragDrop(App.AppMainWindow, data, DragDropEffects.Move);
            DragDrop.RemoveQueryContinueDragHandler(App.AppMainWindow, QueryContinueDragHandler);
        }

        private bool DoDragOutPicconFileCommandCanExecute(object o)
        {
            return true;
        }

        /// <summary>
        /// Called repeatedly while the drag is in progress. As soon as
        /// PCUHelper.ShouldCancelDragDrop is true, the drag is cancelled and the event is marked
        /// handled.
        /// </summary>
        private void QueryContinueDragHandler(object sender, System.Windows.QueryContinueDragEventArgs e)
        {
            if (PCUHelper.ShouldCancelDragDrop)
            {
                e.Action = System.Windows.DragAction.Cancel;
                e.Handled = true;
            }
        }

        public ICommand ImportPicconFileMemoryCard
        {
            get
            {
                if (_importPicconFileMemoryCard == null)
                {
                    _importPicconFileMemoryCard = new DelegateCommand()
                    {
                        ExecuteHandler = ImportPicconFileMemoryCardCommandExecute,
                        CanExecuteHandler = ImportPicconFileMemoryCardCommandCanExecute
                    };
                }
                return _importPicconFileMemoryCard;
            }
        }

        /// <summary>
        /// Uses the same save prompt, reset job and full-list check as ImportPicconFile. It then
        /// chooses a card drive, scans its CUSTOMPC folder for PICCONnn files, and imports the
        /// user's pick through ImportFile.
        /// </summary>
        private void ImportPicconFileMemoryCardCommandExecute(object o)
        {
            ConfirmSave();
            m_threadControl.AddTask(ThreadControl.JobType.ResetAllParameters);


            int distinctPicconCount = GetDistinctPicconCount();
            if (distinctPicconCount >= PICCONDATA_MAXCOUNT)
            {
                string error = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_IMPORT_OVERLIMIT");
                System.Windows.MessageBox.Show(App.AppMainWindow
                    , error
                    , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"));
                return;
            }


            bool isSelectedDrive = false;
            bool loadFileError = false;
            List<string> fileErrorPath = new List<string>();
            string selectedDrivePath = "";
            //PTP対処
            dotNetPTPControl hPtpProc = new dotNetPTPControl();
            // When dotNetPTPControl counts any device, the import stops with a warning. The card
            // is read only when the count is 0.
            uint cameraCount = hPtpProc.GetCount();

            // 判別コマンドを行う。
            if (cameraCount > 0)
            {
                MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_PTPCONNECTION")
                    , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                    , MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // 接続されたドライブがpcmのドライブかどうか判別する - 今は全てのリムーバブルメディアを取得しているだけ
                List<RemovableDeviceInfo> foundramovableDeviceList = this.Properties.RemovableDeviceList;


                // Zero removable devices gives a message and nothing more. One device is taken
                // without asking. With more, SelectDriveWindow lets the user choose, and
                // cancelling leaves isSelectedDrive false.
                if (foundramovableDeviceList.Count == 0)
                {
                    //見つかったリムーバブルデバイスがゼロだったらここで処理を終わらせる
                    MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_MEMORYCARD_NOTFOUND")
                       , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                       , MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (foundramovableDeviceList.Count == 1)
                {
                    //接続したドライブが一個の場合は、そのドライブに決める。
                    selectedDrivePath = foundramovableDeviceList[0].drive;
                    isSelectedDrive = true;
                }
                else if (foundramovableDeviceList.Count > 1)
                {
                    //見つかったリムーバブルデバイスが2個以上あったときに、
                    //ここでウィンドウを開いて候補から探たしてもらう
                    SelectDriveWindow sdw = new SelectDriveWindow();
                    sdw.DataContext = this;
                    bool? result = sdw.ShowDialog();
                    if ((result == true) && (result != null))
                    {
                        isSelectedDrive = true;
                        selectedDrivePath = sdw.SelectedDrivePath;
                    }
                }


                // ドライブが確定したのち、PICCONxx.???のファイルを収集する
                if (isSelectedDrive)
                {
                    // Only runs once a drive letter has been settled by one of the cases above.
                    CdotNetRomeControl romeControl = App.GetDotNetRomeControl();
                    List<MemoryCardImportWindow.MemoryCardPicConInfo> pcList = new List<MemoryCardImportWindow.MemoryCardPicConInfo>();
                    // The drive value is used as a letter without a colon: E gives
                    // E:\BELLERIO\CUSTOMPC.
                    string custom_pc_path = selectedDrivePath + @":\BELLERIO\CUSTOMPC";

                    // CUSTOMPCの中にPICCON**.?????で始まるファイルを収集する ここのパスが無かったら無視して先に進む
                    try
                    {
                        // A missing folder throws DirectoryNotFoundException, which is caught
                        // below. pcList then stays empty, so the user sees the no-custom-controls
                        // message.
                        string[] files = System.IO.Directory.GetFiles(custom_pc_path);
                        foreach (string path in files)
                        {
                            // Only the last 12 characters of the full path are tested. For
                            // ...\PICCON07.NP2 they are "PICCON07.NP2". Characters 8 to 11 are
                            // ".NP2" and pass (compared upper-cased), 0 to 5 are "PICCON", and 6
                            // to 7 are "07", which parses. The file is kept. Paths shorter than 12
                            // characters are skipped.
                            int pathlen = path.Length;
                            bool isValidFilename = false;
                            if (pathlen >= 12)
                            {
                                var p_filename = path.Substring(pathlen - 12);
                                var u_filename = p_filename.ToUpper();

                                if (p_filename.Length == 12)
                                {
                                    // 12文字のファイル名が PICCONnn.NCP / PICCONnn.NP2 の形式か判別する
                                    isValidFilename = false;
                                    if (u_filename.Substring(8, 4).CompareTo(".NCP") == 0)
                                    {
                                        isValidFilename = true;
                                    }
                                    if (u_filename.Substring(8, 4).CompareTo(".NP2") == 0)
                                    {
                                        isValidFilename = true;
                                    }
                                    if (u_filename.Substring(0, 6).CompareTo("PICCON") != 0)
                                    {
                                        isValidFilename = false;
                                    }
                                    int number = 0;
                                    if (!int.TryParse(p_filename.Substring(6, 2), out number))
                                    {
                                        isValidFilename = false;
                                    }


                                }

                                if (isValidFilename == true)
                                {
                                    MemoryCardImportWindow.MemoryCardPicConInfo mc = new MemoryCardImportWindow.MemoryCardPicConInfo();
                                    // no2 keeps the two-digit text, for example "07", and no keeps
                                    // its value, 7.
                                    mc.no2 = p_filename.Substring(6, 2);
                                    mc.no = int.Parse(mc.no2);
                                    mc.path = path;

                                    MANAGED_PCU_PARAMETERS param = null;
                                    // A null param means the file could not be read. Its path is
                                    // collected for one combined error message, and it is left out
                                    // of the list.
                                    romeControl.GetPicconParametersFromFile(path, ref param);
                                    if (param != null)
                                    {
                                        mc.name = param.Name;
                                        // Files whose parameters are flagged invalid are still
                                        // listed, with isValid false for the window to use.
                                        mc.isValid = param.isValidParameters;

                                        // D2Xモードに該当するか
                                        if (param.BasePicconID == 20
                                            || param.BasePicconID == 981
                                            || param.BasePicconID == 214
                                            )
                                        {
                                            // isD2XMode is set for base IDs 20, 981 and 214, and
                                            // isOPC for 1158 and 1223. The window receives these
                                            // flags with each entry.
                                            mc.isD2XMode = true;
                                        }

                                        // OPCに該当するか
                                        if (param.BasePicconID == 1158
                                            || param.BasePicconID == 1223
                                            )
                                        {
                                            mc.isOPC = true;
                                        }

                                        // Only files that read successfully are added, so pcList
                                        // can be empty even when matching names were found.
                                        pcList.Add(mc);
                                    }
                                    else
                                    {
                                        loadFileError = true;
                                        fileErrorPath.Add(path);
                                    }
                                }
                            }
                        }
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {

                    }

                    //piccon読み込み失敗
                    if (loadFileError == true)
                    {
                        // All unreadable paths are joined with newlines into one message. The
                        // remaining readable files are still offered.
                        PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_PCLIST_FILESLOADFAILED", "IDS_PCU_APP_NAME", string.Join("\n", fileErrorPath.ToArray()));
                    }


                    if (pcList.Count == 0)
                    {
                        //SDカードの中にPICCONが見つからなかったらここに来る
                        MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_NOCUSTOMCONTROLS")
                           , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                          , MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    else
                    {

                        // The window receives the found entries. On OK, its SelectedPath is handed
                        // to ImportFile.
                        MemoryCardImportWindow mciw = new MemoryCardImportWindow(pcList);//見つけたファイルのリストを渡してる
                        mciw.DataContext = this;//bindするデータを渡してる
                        bool? result = mciw.ShowDialog();
                        if ((result == true) && (result != null))
                        {
                            if (this.ImportFile.CanExecute(mciw.SelectedPath))
                            {
                                this.ImportFile.Execute(mciw.SelectedPath);

                            }
                            else
                            {

                                // If ImportFile refuses the selection (over the limit or a missing
                                // file), the whole command runs again from the start. It prompts,
                                // queues the reset and chooses a drive anew, so the user can pick
                                // again.
                                ImportPicconFileMemoryCard.Execute(null);

                            }

                        }
                    }

                }


            }
        }

        private bool ImportPicconFileMemoryCardCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand ExportPicconFileMemoryCard
        {
            get
            {
                if (_exportPicconFileMemoryCard == null)
                {
                    _exportPicconFileMemoryCard = new DelegateCommand()
                    {
                        ExecuteHandler = ExportPicconFileMemoryCardCommandExecute,
                        CanExecuteHandler = ExportPicconFileMemoryCardCommandCanExecute
                    };
                }
                return _exportPicconFileMemoryCard;
            }
        }

        /// <summary>
        /// Writes each selected piccon to the card's CUSTOMPC folder under the first free PICCONnn
        /// name. The drive is chosen by the same device count and SelectDriveWindow rules as the
        /// card import.
        /// </summary>
        private void ExportPicconFileMemoryCardCommandExecute(object o)
        {
            ConfirmSave();

            bool isSelectedDrive = false;
            string selectedDrivePath = "";
            //PTP対処
            dotNetPTPControl hPtpProc = new dotNetPTPControl();
            uint cameraCount = hPtpProc.GetCount();

            // 判別コマンドを行う。
            if (cameraCount > 0)
            {
                System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_PTPCONNECTION")
              , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
              , MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (this.Properties.RemovableDeviceList.Count == 0)
            {
                MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_MEMORYCARD_NOTFOUND")
                 , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                 , MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (this.Properties.RemovableDeviceList.Count == 1)
            {
                selectedDrivePath = this.Properties.RemovableDeviceList[0].drive;
                isSelectedDrive = true;
            }
            else if (this.Properties.RemovableDeviceList.Count > 1)
            {
                SelectDriveWindow sdw = new SelectDriveWindow();
                sdw.DataContext = this;
                bool? result = sdw.ShowDialog();
                if ((result == true) && (result != null))
                {
                    isSelectedDrive = true;
                    selectedDrivePath = sdw.SelectedDrivePath;
                }
            }

            if (isSelectedDrive)
            {
                // 書き出し対象のドライブが確定
                CdotNetRomeControl romeControl = App.GetDotNetRomeControl();

                // selectedDrivePath holds only the drive letter, as in the import. The folder is
                // created if it is missing, and any exception from CreateDirectory is swallowed.
                string custom_pc_path = selectedDrivePath + @":\BELLERIO\CUSTOMPC";
                try
                {
                    System.IO.Directory.CreateDirectory(custom_pc_path);
                }
                catch
                {
                }
                string path = "";
                bool bExist = true;
                bool isValidResult = true;

                // 書き出し設定したピクチャーコントロールのIDを順番に書き出し
                foreach (int picconID in this.Properties.SelectedPictureControlIDList)
                {
                    // IDs with no list entry are skipped. Otherwise the first entry with the ID is
                    // used.
                    List<PictureControlParameters> plist = this.Properties.PictureControlList.Where(p => p.PicconID == picconID).ToList();
                    if (plist.Count == 0)
                    {
                        continue;
                    }
                    PictureControlParameters pp = plist.First();
                    // The version is the saved one, or the current version for base piccons.
                    // Version 2 gets .NP2, and any other value gets .NCP.
                    int version = pp.SavedPictureControlVersion;
                    if (pp.IsBasePiccon)
                    {
                        // ベースピクチャーコントロールは現在のCameraのバージョンとする
                        version = this.Properties.CurrentPicConVersion;
                    }

                    string extensions = ".NCP";
                    if (version == 2)
                    {
                        extensions = ".NP2";
                    }

                    // PICCON01.NCP から順次書きだせる
                    PCURESULT pres = PCURESULT.NCC_PARAMETERS_OK;
                    int i;
                    bExist = false;
                    // Takes the first free name from PICCON01 to PICCON99. The number is padded by
                    // prefixing "00" and keeping the last two characters, so 7 gives "007" then
                    // "07", and 42 gives "0042" then "42". If all 99 names exist, nothing is
                    // written for this ID, bExist stays false, and pres stays OK.
                    for (i = 1; i < 100; i++)
                    {
                        string num = "00" + i.ToString();
                        num = num.Substring(num.Length - 2);

                        string path2 = custom_pc_path + @"\PICCON" + num + extensions;
                        if (!System.IO.File.Exists(path2))
                        {
                            // コメントを入れる
                            string comment = "";
                            if (pp.Comment != null)
                            {
                                comment = pp.Comment;
                            }
                            // A null comment is written as an empty string.
                            pres = romeControl.ExportPicconFile(picconID, version, comment, path2);

                            // path keeps the last file written. It appears in the success message
                            // when exactly one piccon was selected.
                            path = path2;
                            bExist = true;
                            break;
                        }
                    }

                    // Any single failed write turns the final message into the write-failed error.
                    // The remaining IDs are still exported.
                    if (pres != PCURESULT.NCC_PARAMETERS_OK)
                    {
                        isValidResult = false;
                    }
                }


                // bExist is set to false again for each ID that is found in the list. This message
                // therefore depends on whether the last such ID found a free name.
                if (!bExist)
                {
                    // 保存可能ファイルが見つからなかった
                    System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_MSG_SDCard_WriteOver")
                   , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                   , MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    // A single selection reports the written file's path, and several report the
                    // folder.
                    if (isValidResult)
                    {
                        // 正常に書き出し終了
                        if (this.Properties.SelectedPictureControlIDList.Count == 1)
                        {
                            System.Windows.MessageBox.Show(string.Format(App.GetLang().GetLocalizedString("IDS_PCU_EXPORT_SUCCESS"), path)
                        , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                        , MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else if (this.Properties.SelectedPictureControlIDList.Count > 1)
                        {
                            System.Windows.MessageBox.Show(string.Format(App.GetLang().GetLocalizedString("IDS_PCU_EXPORT_SUCCESS"), custom_pc_path)
                        , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                        , MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else if (!isValidResult)
                    {
                        // 書き出し失敗
                        System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_MEMORYCARD_WRITEFAILED")
                        , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                        , MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a finished init, no image loading, valid loaded parameters, and at least one
        /// selected piccon.
        /// </summary>
        private bool ExportPicconFileMemoryCardCommandCanExecute(object o)
        {
            if (this.Properties.IsLoadingImage || !isInitCompleted)
            {
                return false;
            }

            // ロードされているピクチャーコントロールが不正ならばfalse
            if (!this.Properties.PictureControlParameters.IsValidParameters)
            {
                return false;
            }

            if (this.Properties.SelectedPictureControlIDList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the string value name from HKEY_LOCAL_MACHINE under root + path, and returns an
        /// empty string when the key cannot be opened. Callers treat empty as "not installed". root
        /// and path are joined without a separator, so root must end in a backslash, as the NKVSYS
        /// root constants do.
        /// </summary>
        string GetApplicationPath(string root, string path, bool native, string name)
        {
            string applicationPath = "";
            int sam = KEY_READ;
            // native true reads the registry view of this process. native false reads the other
            // view: KEY_WOW64_32KEY from a 64-bit process, or KEY_WOW64_64KEY from a 32-bit one.
            if (Environment.Is64BitProcess == true)
            {
                if (native == false)
                {
                    sam |= KEY_WOW64_32KEY;
                }
            }
            else
            {
                if (native == false)
                {
                    sam |= KEY_WOW64_64KEY;
                }
            }
            UIntPtr phkResult;
            // RegOpenKeyExW returns 0 on success. Any other result skips the read and returns the
            // empty string.
            if (RegOpenKeyExW(HKEY_LOCAL_MACHINE, root + path, 0, sam, out phkResult) == 0)
            {
                UInt32 lpcbData = 0;
                UInt32 lpType;
                StringBuilder buffer = new StringBuilder();
                // The first query, with a size of zero, only reports the needed size in lpcbData,
                // in bytes. The second query runs with a buffer of that many characters plus one,
                // which is enough for the string.
                int iret = RegQueryValueExW(phkResult, name, 0, out lpType, buffer, ref lpcbData);
                lpcbData++;
                buffer = new StringBuilder((Int32)lpcbData);
                iret = RegQueryValueExW(phkResult, name, 0, out lpType, buffer, ref lpcbData);
                applicationPath = buffer.ToString();
                // The key is closed only on the path where it was opened.
                RegCloseKey(phkResult);
            }
            return applicationPath;
        }


        /// <summary>
        /// Pictureコントロールの確認をします。
        /// </summary>
        public void ConfirmSave()
        {
            //変更されているかどうかのフラグ
            if (this.Properties.CurrentPictureControlID != -1 //読み込まれている状態か
                && this.Properties.PictureControlParameters.IsModified) //変更されているか
            {
                // Asks only when a piccon is loaded (ID not -1) and marked modified, with Yes as
                // the default button. When either condition fails, the method does nothing at all.
                if (System.Windows.MessageBox.Show(App.AppMainWindow
                    , App.GetLang().GetLocalizedString("IDS_PCU_WARNING_CONFIRM_SAVE")
                    , App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM")
                    , MessageBoxButton.YesNo
                    , MessageBoxImage.None
                    , MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    //保存
                    if (this.Properties.PictureControlParameters.IsBasePiccon
                        || this.Properties.PictureControlParameters.SavedPictureControlVersion != this.Properties.CurrentPicConVersion)
                    {
                        //baseかlegacyだったら新規登録にします
                        if (this.SaveAsNew.CanExecute(null))
                        {
                            // Base piccons, and piccons saved in a version other than the current
                            // one, are not overwritten. For them, Yes opens SaveAsNew and its name
                            // dialog, and cancelling that dialog saves nothing.
                            this.SaveAsNew.Execute(null);
                        }
                    }
                    else
                    {
                        if (this.Save.CanExecute(null))
                        {
                            // Save(null) does not ask again, because Convert.ToBoolean(null) is
                            // false.
                            this.Save.Execute(null);
                        }
                    }
                }
                //isModifiedを更新
                this.Properties.PictureControlParameters.IsModified = false;
                // Whatever the answer, IsModified is cleared and SetPicconID is queued. After a No
                // the edits are unsaved, and the piccon is no longer marked as modified.
                m_threadControl.AddTask(ThreadControl.JobType.SetPicconID);
            }
        }


        public ICommand BootCNXD
        {
            get
            {
                if (_bootCNXD == null)
                {
                    _bootCNXD = new DelegateCommand()
                    {
                        ExecuteHandler = BootCNXDCommandExecute,
                        CanExecuteHandler = BootCNXDCommandCanExecute
                    };
                }
                return _bootCNXD;
            }
        }

        private void BootCNXDCommandExecute(object o)
        {
            // Offers to save first. The registry path is read again here, and Process.Start runs
            // it.
            ConfirmSave();
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONCANXD, true, NKVSYS_VALUE_APPPATH);
            System.Diagnostics.Process.Start(app_path);
        }

        private bool BootCNXDCommandCanExecute(object o)
        {
            // Enabled only when the path is found in the process's own registry view; the other
            // view is not tried.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONCANXD, true, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") != 0)
            {
                return true;
            }

            return false;
        }

        public ICommand BootVNXI
        {
            get
            {
                if (_bootVNXI == null)
                {
                    _bootVNXI = new DelegateCommand()
                    {
                        ExecuteHandler = BootVNXICommandExecute,
                        CanExecuteHandler = BootVNXICommandCanExecute
                    };
                }
                return _bootVNXI;
            }
        }

        private void BootVNXICommandExecute(object o)
        {
            ConfirmSave();
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONVNXI, true, NKVSYS_VALUE_APPPATH);
            // Same steps as BootCNXD, with the NKVSYS_KEY_NIKONVNXI subkey.
            System.Diagnostics.Process.Start(app_path);

        }

        private bool BootVNXICommandCanExecute(object o)
        {
            // Also checks only the process's own registry view.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONVNXI, true, NKVSYS_VALUE_APPPATH);

            if (app_path.CompareTo("") != 0)
            {
                return true;
            }

            return false;
        }
        public ICommand DownloadOPC
        {
            get
            {
                if (_downloadOPC == null)
                {
                    _downloadOPC = new DelegateCommand()
                    {
                        ExecuteHandler = DownloadOPCCommandExecute,
                        CanExecuteHandler = DownloadOPCCommandCanExecute
                    };
                }
                return _downloadOPC;
            }
        }

        /// <summary>
        /// Tries four registry reads in order and starts the first non-empty value. The order is
        /// NKVSYS_KEY_NIKONPCU2 in the native view, then the other view, then NKVSYS_KEY_NIKONPCU
        /// native, then the other view, each under the NKVSYS_KEY_URL subkey. If all are empty,
        /// nothing happens, although the command is always enabled.
        /// </summary>
        private void DownloadOPCCommandExecute(object o)
        {

            string app_path = GetApplicationPath(NKVSYS_KEY_NIKONPCU2, NKVSYS_KEY_URL, true, NKVSYS_VALUE_OPC);
            if (app_path.CompareTo("") == 0)
            {
                app_path = GetApplicationPath(NKVSYS_KEY_NIKONPCU2, NKVSYS_KEY_URL, false, NKVSYS_VALUE_OPC);
                if (app_path.CompareTo("") == 0)
                {
                    app_path = GetApplicationPath(NKVSYS_KEY_NIKONPCU, NKVSYS_KEY_URL, true, NKVSYS_VALUE_OPC);
                    if (app_path.CompareTo("") == 0)
                    {
                        app_path = GetApplicationPath(NKVSYS_KEY_NIKONPCU, NKVSYS_KEY_URL, false, NKVSYS_VALUE_OPC);
                    }
                }
            }
            if (app_path.CompareTo("") != 0)
            {
                System.Diagnostics.Process.Start(app_path);
            }

        }

        private bool DownloadOPCCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand EditSelectAll
        {
            get
            {
                if (_editSelectAll == null)
                {
                    _editSelectAll = new DelegateCommand()
                    {
                        ExecuteHandler = EditSelectAllCommandExecute,
                        CanExecuteHandler = EditSelectAllCommandCanExecute
                    };
                }
                return _editSelectAll;
            }
        }

        private void EditSelectAllCommandExecute(object o)
        {
            // Selects every item directly on the main window's list box.
            App.AppMainWindow.picconList.picconListBox.SelectAll();
        }

        private bool EditSelectAllCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand EditReset
        {
            get
            {
                if (_editReset == null)
                {
                    _editReset = new DelegateCommand()
                    {
                        ExecuteHandler = EditResetCommandExecute,
                        CanExecuteHandler = EditResetCommandCanExecute
                    };
                }
                return _editReset;
            }
        }

        private void EditResetCommandExecute(object o)
        {
            // Goes through ResetAllParameters, so the same Yes/No warning appears.
            if (this.ResetAllParameters.CanExecute(null))
            {
                this.ResetAllParameters.Execute(null);
            }
        }

        private bool EditResetCommandCanExecute(object o)
        {
            if (this.Properties.PictureControlParameters.IsModified)
            {
                return true;
            }
            return false;
        }

        public ICommand EditManageCameraList
        {
            get
            {
                if (_editManageCameraList == null)
                {
                    _editManageCameraList = new DelegateCommand()
                    {
                        ExecuteHandler = EditManageCameraListCommandExecute,
                        CanExecuteHandler = EditManageCameraListCommandCanExecute
                    };
                }
                return _editManageCameraList;
            }
        }

        private void EditManageCameraListCommandExecute(object o)
        {
            // Modal editor bound to this view model.
            System.Windows.Window window = new UserProductEditDialog();
            window.DataContext = this;
            window.ShowDialog();
        }

        private bool EditManageCameraListCommandCanExecute(object o)
        {
            // Follows Properties.CanChangeProduct.
            return this.Properties.CanChangeProduct;
        }

        public ICommand EditPreference
        {
            get
            {
                if (_editPreference == null)
                {
                    _editPreference = new DelegateCommand()
                    {
                        ExecuteHandler = EditPreferenceCommandExecute,
                        CanExecuteHandler = EditPreferenceCommandCanExecute
                    };
                }
                return _editPreference;
            }
        }

        private void EditPreferenceCommandExecute(object o)
        {
            // Modal, owned by the main window.
            System.Windows.Window window = new PreferenceWindow();
            window.DataContext = this;
            window.Owner = App.AppMainWindow;
            window.ShowDialog();
        }

        private bool EditPreferenceCommandCanExecute(object o)
        {
            return true;
        }


        public ICommand PreviewChangePreviewImage
        {
            get
            {
                if (_previewChangePreviewImage == null)
                {
                    _previewChangePreviewImage = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewChangePreviewImageCommandExecute,
                        CanExecuteHandler = PreviewChangePreviewImageCommandCanExecute
                    };
                }
                return _previewChangePreviewImage;
            }
        }
        private void PreviewChangePreviewImageCommandExecute(object o)
        {
            // Clears any earlier load error before the dialog opens, offers only .NEF files, and
            // remembers the chosen file's folder for the next open.
            System.Diagnostics.Debug.WriteLine("PreviewChangePreviewImageCommandExecute");
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.FileName = "";
            dialog.DefaultExt = "*.NEF";
            dialog.Filter = "NEF File|*.NEF";
            dialog.InitialDirectory = this.Properties.Preferences.LastOpenImageFolderPath;

            this.Properties.IsDisplayingLoadImageError = false;
            this.Properties.IsInvalidExtensionImageFile = false;
            this.Properties.IsInvalidImageFilePath = false;

            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results
            if (result == true && result != null)
            {
                // Open document
                string filename = dialog.FileName;
                // Goes through LoadImage, so the actual load depends on
                // OnRenderingParameterChanged as for any other path change.
                if (this.LoadImage.CanExecute(filename))
                {
                    this.LoadImage.Execute(filename);
                }
                this.Properties.Preferences.LastOpenImageFolderPath = System.IO.Path.GetDirectoryName(dialog.FileName);
            }
        }

        private bool PreviewChangePreviewImageCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewDefaultPreviewImage
        {
            get
            {
                if (_previewDefaultPreviewImage == null)
                {
                    _previewDefaultPreviewImage = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewDefaultPreviewImageCommandExecute,
                        CanExecuteHandler = PreviewDefaultPreviewImageCommandCanExecute
                    };
                }
                return _previewDefaultPreviewImage;
            }
        }

        private void PreviewDefaultPreviewImageCommandExecute(object o)
        {
            // Setting LoadingImageFilePath starts the load in the same way as LoadImage, once init
            // has finished.
            this.Properties.LoadingImageFilePath = PreferenceData.defaultImagePath();
        }

        private bool PreviewDefaultPreviewImageCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewRotateCW
        {
            get
            {
                if (_previewRotateCW == null)
                {
                    _previewRotateCW = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewRotateCWCommandExecute,
                        CanExecuteHandler = PreviewRotateCWCommandCanExecute
                    };
                }
                return _previewRotateCW;
            }
        }

        private void PreviewRotateCWCommandExecute(object o)
        {
            // Adds 90 to the stored angle without reducing it modulo 360 in this method, so four
            // presses from 0 leave 360. The change reaches OnRenderingParameterChanged as
            // PreviewRotationDegree and queues RotatePreviewImage.
            this.Properties.PreviewAdjustment.PreviewRotationDegree += 90;
        }

        private bool PreviewRotateCWCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewRotateCCW
        {
            get
            {
                if (_previewRotateCCW == null)
                {
                    _previewRotateCCW = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewRotateCCWCommandExecute,
                        CanExecuteHandler = PreviewRotateCCWCommandCanExecute
                    };
                }
                return _previewRotateCCW;
            }
        }

        private void PreviewRotateCCWCommandExecute(object o)
        {
            // Subtracts 90, so from 0 this method leaves -90.
            this.Properties.PreviewAdjustment.PreviewRotationDegree -= 90;
        }

        private bool PreviewRotateCCWCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewRotate180
        {
            get
            {
                if (_previewRotate180 == null)
                {
                    _previewRotate180 = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewRotate180CommandExecute,
                        CanExecuteHandler = PreviewRotate180CommandCanExecute
                    };
                }
                return _previewRotate180;
            }
        }

        private void PreviewRotate180CommandExecute(object o)
        {
            // Adds 180 by the same route as the 90-degree turns.
            this.Properties.PreviewAdjustment.PreviewRotationDegree += 180;
        }

        private bool PreviewRotate180CommandCanExecute(object o)
        {
            return true;
        }

        public ICommand SwitchPreviewFullScreen
        {
            get
            {
                if (_switchPreviewFullScreen == null)
                {
                    _switchPreviewFullScreen = new DelegateCommand()
                    {
                        ExecuteHandler = SwitchPreviewFullScreenCommandExecute,
                        CanExecuteHandler = SwitchPreviewFullScreenCommandCanExecute
                    };
                }
                return _switchPreviewFullScreen;
            }
        }

        private void SwitchPreviewFullScreenCommandExecute(object o)
        {
            // Flips the flag on every call.
            this.Properties.FullScreenMode = !this.Properties.FullScreenMode;
        }

        private bool SwitchPreviewFullScreenCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewCompare
        {
            get
            {
                if (_previewCompare == null)
                {
                    _previewCompare = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewCompareCommandExecute,
                        CanExecuteHandler = PreviewCompareCommandCanExecute
                    };
                }
                return _previewCompare;
            }
        }

        private void PreviewCompareCommandExecute(object o)
        {
            // The parameter names a PreviewMode ("DoubleHorizontal", "DoubleVertical"); choosing
            // the mode already shown returns to Single.
            string p = (string)o;
            // Enum.Parse is case-sensitive and throws for a name that is not in PreviewMode. A
            // non-string parameter fails at the cast.
            var mode = (MainWindowPreviewPanel.PreviewMode)Enum.Parse(typeof(MainWindowPreviewPanel.PreviewMode), p);
            this.Properties.PreviewMode = (this.Properties.PreviewMode == mode) ? MainWindowPreviewPanel.PreviewMode.Single : mode;
        }

        private bool PreviewCompareCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewZoom
        {
            get
            {
                if (_previewZoom == null)
                {
                    _previewZoom = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewZoomCommandExecute,
                        CanExecuteHandler = PreviewZoomCommandCanExecute
                    };
                }
                return _previewZoom;
            }
        }

        private void PreviewZoomCommandExecute(object o)
        {
            string param = (string)o;
            // The parameter's position in "12345" picks the ratio. "1" gives index 0 and ratio
            // 0.0, "3" gives index 2 and 2.0, and "5" gives index 4 and 4.0. Text that is not
            // found leaves the zoom unchanged.
            int idx = "12345".IndexOf(param);
            if (idx >= 0)
            {
                double[] ratio = { 0.0, 1.0, 2.0, 3.0, 4.0 };
                this.Properties.PreviewAdjustment.PreviewZoomRatio = ratio[idx];
                // Asks WPF to query CanExecute again on bound commands after the ratio has
                // changed.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool PreviewZoomCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand PreviewLost
        {
            get
            {
                if (_previewLost == null)
                {
                    _previewLost = new DelegateCommand()
                    {
                        ExecuteHandler = PreviewLostCommandExecute,
                        CanExecuteHandler = PreviewLostCommandCanExecute
                    };
                }
                return _previewLost;
            }
        }

        private void PreviewLostCommandExecute(object o)
        {
            string p = (string)o;
        }

        private bool PreviewLostCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand WindowDefault
        {
            get
            {
                if (_windowDefault == null)
                {
                    _windowDefault = new DelegateCommand()
                    {
                        ExecuteHandler = WindowDefaultCommandExecute,
                        CanExecuteHandler = WindowDefaultCommandCanExecute
                    };
                }
                return _windowDefault;
            }
        }

        private void WindowDefaultCommandExecute(object o)
        {
            // Data that must survive the reset is saved first. The stored window position is then
            // removed before being loaded again, so the load no longer sees it, and control state
            // is reloaded.
            PreferenceManager pm = new PreferenceManager();
            // Restore default image position if on window-default-control
            pm.SaveWindowNoResetPosData(this);
            pm.RemoveWindowPosData();
            pm.LoadWindowPosData(this);
            pm.LoadControlStateData(this);
            // Properties are reset and the default image is set. After init, this queues a new
            // image load through OnRenderingParameterChanged.
            this.Properties.Initialize();
            this.Properties.LoadingImageFilePath = PreferenceData.defaultImagePath();
        }

        private bool WindowDefaultCommandCanExecute(object o)
        {
            return true;
        }


        public ICommand HelpShow
        {
            get
            {
                if (_helpShow == null)
                {
                    _helpShow = new DelegateCommand()
                    {
                        ExecuteHandler = HelpShowCommandExecute,
                        CanExecuteHandler = HelpShowCommandCanExecute
                    };
                }
                return _helpShow;
            }
        }

        private void HelpShowCommandExecute(object o)
        {
            // HTMLファイルの存在確認
            string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = System.IO.Path.Combine(dir, "Helps");
            string helpPath = System.IO.Path.Combine(path, "index.html");
            if (!System.IO.File.Exists(helpPath))
            {
                string message = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_HELP");
                string title = App.GetLang().GetLocalizedString("IDS_PCU_ERROR");
                System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                System.Diagnostics.Process.Start(helpPath);
            }
        }

        private bool HelpShowCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand HelpUpdate
        {
            get
            {
                if (_helpUpdate == null)
                {
                    _helpUpdate = new DelegateCommand()
                    {
                        ExecuteHandler = HelpUpdateCommandExecute,
                        CanExecuteHandler = HelpUpdateCommandCanExecute
                    };
                }
                return _helpUpdate;
            }
        }

        private void HelpUpdateCommandExecute(object o)
        {
            // Tries the native view first, then the other. The program found is started with "-m",
            // and nothing happens if both reads are empty.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, true, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") == 0)
            {
                app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, false, NKVSYS_VALUE_APPPATH);
            }
            if (app_path.CompareTo("") != 0)
            {
                System.Diagnostics.Process.Start(app_path, "-m");
            }
        }

        private bool HelpUpdateCommandCanExecute(object o)
        {
            // Enabled when either registry view has the path. The registry is read on each query.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, true, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") != 0)
            {
                return true;
            }
            app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, false, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") != 0)
            {
                return true;
            }

            return false;
        }


        public ICommand LaunchMC2Auto
        {
            get
            {
                if (_launchMC2Auto == null)
                {
                    _launchMC2Auto = new DelegateCommand()
                    {
                        ExecuteHandler = LaunchMC2AutoCommandExecute,
                        CanExecuteHandler = LaunchMC2AutoCommandCanExecute
                    };
                }
                return _launchMC2Auto;
            }
        }

        private void LaunchMC2AutoCommandExecute(object o)
        {
            // Same lookup as HelpUpdate, but the program is started with "-a". Init calls this
            // when CanExecute allows.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, true, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") == 0)
            {
                app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, false, NKVSYS_VALUE_APPPATH);
            }
            if (app_path.CompareTo("") != 0)
            {
                System.Diagnostics.Process.Start(app_path, "-a");
            }
        }

        private bool LaunchMC2AutoCommandCanExecute(object o)
        {
            // Same two-view check as HelpUpdateCommandCanExecute.
            string app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, true, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") != 0)
            {
                return true;
            }
            app_path = GetApplicationPath(NKVSYS_KEY_BELLERIO_ROOT, NKVSYS_KEY_NIKONMCU2, false, NKVSYS_VALUE_APPPATH);
            if (app_path.CompareTo("") != 0)
            {
                return true;
            }

            return false;
        }

        public ICommand HelpAbout
        {
            get
            {
                if (_helpAbout == null)
                {
                    _helpAbout = new DelegateCommand()
                    {
                        ExecuteHandler = HelpAboutCommandExecute,
                        CanExecuteHandler = HelpAboutCommandCanExecute
                    };
                }
                return _helpAbout;
            }
        }

        private void HelpAboutCommandExecute(object o)
        {
            System.Windows.Window parentWindow = App.AppMainWindow;
            // Modal and centred on the main window.
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutWindow.Owner = parentWindow;
            aboutWindow.ShowDialog();
        }

        private bool HelpAboutCommandCanExecute(object o)
        {
            return true;
        }
        public ICommand ToneCurveLoad
        {
            get
            {
                if (_toneCurveLoad == null)
                {
                    _toneCurveLoad = new DelegateCommand()
                    {
                        ExecuteHandler = ToneCurveLoadCommandExecute,
                        CanExecuteHandler = ToneCurveLoadCommandCanExecute
                    };
                }
                return _toneCurveLoad;
            }
        }

        private void ToneCurveLoadCommandExecute(object o)
        {
            // ダイアログボックスを生成する
            OpenFileDialog dialog = new OpenFileDialog();
            // Cancel changes nothing. On OK, the path is stored in Properties before LoadCurveFile
            // is queued.
            dialog.Filter = App.GetLang().GetLocalizedString("IDS_PCU_TONECURVE_LOAD_FILTER");

            bool? result = dialog.ShowDialog();
            if (result.GetValueOrDefault() == true && result.HasValue == true)
            {
                this.Properties.LoadingCustomCurveFilePath = dialog.FileName;
                m_threadControl.AddTask(ThreadControl.JobType.LoadCurveFile);
            }
        }

        private bool ToneCurveLoadCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand ToneCurveSave
        {
            get
            {
                if (_toneCurveSave == null)
                {
                    _toneCurveSave = new DelegateCommand()
                    {
                        ExecuteHandler = ToneCurveSaveCommandExecute,
                        CanExecuteHandler = ToneCurveSaveCommandCanExecute
                    };
                }
                return _toneCurveSave;
            }
        }

        private void ToneCurveSaveCommandExecute(object o)
        {
            CdotNetRomeControl romeControl = App.GetDotNetRomeControl();

            SaveFileDialog dialog = new SaveFileDialog();
            string filter = App.GetLang().GetLocalizedString("IDS_PCU_TONECURVE_SAVE_FILTER");
            dialog.Filter = filter;

            bool? result = dialog.ShowDialog();
            PCURESULT pcuResult;
            if (result.GetValueOrDefault() == true && result.HasValue == true)
            {
                // Exported synchronously through CdotNetRomeControl on this thread, not through a
                // worker job. A failure shows a localized error.
                pcuResult = romeControl.ExportLUTFile(dialog.FileName);
                if (pcuResult != PCURESULT.NCC_PARAMETERS_OK)
                {
                    System.Windows.MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_TONECURVE_FILESAVEFAILED")
                        , App.GetLang().GetLocalizedString("IDS_PCU_ERROR")
                        , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        private bool ToneCurveSaveCommandCanExecute(object o)
        {
            return true;
        }

        public ICommand ToneCurveUpdate
        {
            get
            {
                if (_toneCurveUpdate == null)
                {
                    _toneCurveUpdate = new DelegateCommand()
                    {
                        ExecuteHandler = ToneCurveUpdateCommandExecute,
                        CanExecuteHandler = ToneCurveUpdateCommandCanExecute
                    };
                }
                return _toneCurveUpdate;
            }
        }

        private void ToneCurveUpdateCommandExecute(object o)
        {
            // Queues UpdateCustomCurveViewPoint, the same job OnRenderingParameterChanged queues
            // for AnchorPointList.
            m_threadControl.AddTask(ThreadControl.JobType.UpdateCustomCurveViewPoint);
        }

        private bool ToneCurveUpdateCommandCanExecute(object o)
        {
            return true;
        }


        public ICommand StartGuide
        {
            get
            {
                if (_startGuide == null)
                {
                    _startGuide = new DelegateCommand()
                    {
                        ExecuteHandler = StartGuideCommandExecute,
                        CanExecuteHandler = StartGuideCommandCanExecute
                    };

                }
                return _startGuide;

            }
        }

        /// <summary>
        /// Acts as a toggle. The first open GuideBalloonWindow found is ended and guide mode is
        /// cleared. With none open, a new window is shown non-modally and guide mode is set.
        /// </summary>
        private void StartGuideCommandExecute(object o)
        {
            // ガイドのWindowが開いているなら、ガイドを終了する
            foreach (Window window in App.Current.Windows)
            {
                if (window is GuideBalloonWindow)
                {
                    GuideBalloonWindow w = (GuideBalloonWindow)window;
                    w.EndGuide();
                    this.Properties.IsGuideMode = false;
                    return;
                }
            }

            // ガイドモードでないなら起動して終了する
            GuideBalloonWindow gbw = new GuideBalloonWindow();
            gbw.Show();
            this.Properties.IsGuideMode = true;
        }

        private bool StartGuideCommandCanExecute(object o)
        {
            return true;
        }


    }
}
