/*
 * Declares the state that the other parts of PCUViewModel share. This is the worker controller
 * that runs queued jobs, the product list manager, the backing field for Properties, one backing
 * field per command, and the flag that marks the end of startup. Each command field stays null
 * until its property in PCUViewModel.Command builds it on first read, and the same instance is
 * reused after that. isInitCompleted starts false. InitCommandExecute sets it once the piccon list
 * has been filled, and Init.CanExecute and several other CanExecute checks read it to tell startup
 * from normal use.
 */
namespace PictureControlUtility2
{
    using System.Windows.Input;
    using pcu;


    partial class PCUViewModel : PropertyBase
    {
        /// <summary>
        /// Created in the constructor and handed this view model by InitCommandExecute before any
        /// job is queued. Most commands and most property changes hand their work to it through
        /// AddTask, Save, SaveAsNew, SetName or SetComment.
        /// </summary>
        private ThreadControl m_threadControl;
        /// <summary>
        /// Reads and writes the full product list and the user product list. Init uses it, and so
        /// do AddNewUserProduct, DeleteUserProduct and ReloadUserProductList.
        /// </summary>
        private ProductListManager m_productListManager;

        /// <summary>
        /// Written only through the Properties setter, which raises a change only when a different
        /// instance is assigned.
        /// </summary>
        PCUViewModel_Properties _properties;

        /// <summary>
        /// Each of these fields is filled on the first read of its command property and returned
        /// unchanged afterwards, so every binding shares one command object.
        /// </summary>
        private ICommand _init;
        private ICommand _closeApp;
        private ICommand _loadImage;
        private ICommand _resetAllParameters;
        private ICommand _save;
        private ICommand _saveAsNew;
        private ICommand _delete;
        private ICommand _importFile;
        private ICommand _addNewUserProduct;
        private ICommand _deleteUserProduct;
        private ICommand _customCurveAutoContrast;
        private ICommand _resetCustomCurve;
        private ICommand _toneCurvePicker;
        private ICommand _comment;
        private ICommand _contextMenuRename;
        private ICommand _contextMenuComment;
        private ICommand _rename;
        private ICommand _importPicconFile;
        private ICommand _openExportPicconFileDialog;
        private ICommand _exportPicconFile;
        private ICommand _doDragOutPicconFile;
        private ICommand _importPicconFileMemoryCard;
        private ICommand _exportPicconFileMemoryCard;
        private ICommand _bootCNXD;
        private ICommand _bootVNXI;
        private ICommand _downloadOPC;
        private ICommand _editSelectAll;
        private ICommand _editReset;
        private ICommand _editManageCameraList;
        private ICommand _editPreference;
        private ICommand _previewChangePreviewImage;
        private ICommand _previewDefaultPreviewImage;
        private ICommand _previewRotateCW;
        private ICommand _previewRotateCCW;
        private ICommand _previewRotate180;
        private ICommand _switchPreviewFullScreen;
        private ICommand _previewCompare;
        private ICommand _previewZoom;
        private ICommand _previewLost;
        private ICommand _windowDefault;
        private ICommand _helpShow;
        private ICommand _helpUpdate;
        private ICommand _launchMC2Auto;
        private ICommand _helpAbout;
        private ICommand _toneCurveLoad;
        private ICommand _toneCurveSave;
        private ICommand _toneCurveUpdate;
        private ICommand _startGuide;
        /// <summary>
        /// 初期化が完了したか示すフラグ
        /// </summary>
        bool isInitCompleted = false;




    }
}
