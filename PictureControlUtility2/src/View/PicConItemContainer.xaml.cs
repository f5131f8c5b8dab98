/*
 * Presents picture control entries in a WPF list box, showing only the current version's rows,
 * with popup menus for display mode and for sort key and direction, a right-click menu, and
 * dragging the selection out. Setting PicconList, PicconSortKey or PicconSortDirection runs
 * SortProcess, which re-sorts the list's default collection view and then calls UpdateList.
 * UpdateList sets each row's visibility, separator and selection from the PCUViewModel held in
 * DataContext. Selection changes flow the other way through PicconListSelectionChanged, which may
 * offer to save edits and then writes the current ID, the selected ID list and CanChangeProduct
 * back to the view model. The sort callbacks walk the menu items built in the constructor, and
 * each item's Tag type tells key items from direction items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// PicConItemContainer.xaml の相互作用ロジック
    /// </summary>
    public partial class PicConItemContainer : UserControl
    {
        /// <summary>
        /// Raised in PicconListSelectionChanged when exactly one item remains selected, right after
        /// the view model's CurrentPictureControlID has been set to that item's ID.
        /// </summary>
        public EventHandler SelectedPicconChanged;
        /// <summary>
        /// Popup for the display-mode button, built in the constructor; menuSimple and menuDetailed
        /// are kept as fields so the mode callback can move the check mark between them.
        /// </summary>
        private ContextMenu displayModeContextMenu;
        private ContextMenu sortOrderContextMenu;
        private MenuItem menuSimple;
        private MenuItem menuDetailed;
        private MenuItem menuCustom;
        /// <summary>
        /// Default view of the ItemsSource as last obtained by SortProcess, kept so its sort
        /// descriptions can be cleared before the view is fetched again.
        /// </summary>
        private CollectionView collectionView;
        /// <summary>
        /// Whether the display-mode popup is meant to be open; each press of the button flips it,
        /// and the popup's Closed event resets it to false so the next press opens the popup again
        /// after it was dismissed elsewhere.
        /// </summary>
        private bool displayModeContextOpenState;
        /// <summary>
        /// True from the moment a right-click menu opens until 200 ms after it closes;
        /// picconListBox_PreviewMouseMove starts no drag while it is set.
        /// </summary>
        private bool RightClickContextMenuOpening;
        /// <summary>
        /// Item whose row was under the pointer when the right-click menu opened, or null when the
        /// click was outside every row; it is the parameter given to the rename command.
        /// </summary>
        private PictureControlParameters contextMenuOpener;
        /// <summary>
        /// Open state of the sort popup, toggled by the sort button and reset when the popup
        /// closes, in the same way as displayModeContextOpenState.
        /// </summary>
        private bool sortButtonContextOpenState;
        /// <summary>
        /// Point in list-box coordinates where the left button went down on a row; null when the
        /// press missed every row and after each left-button release, so a drag can only start from
        /// a press on a row.
        /// </summary>
        private Point? dragStartPos;

        #region DependecyProperty
        public DisplayMode PicconDisplayMode
        {
            get { return (DisplayMode)GetValue(PicconDisplayModeProperty); }
            set { SetValue(PicconDisplayModeProperty, value); }
        }

        public static readonly DependencyProperty PicconDisplayModeProperty =
            DependencyProperty.Register("PicconDisplayMode",
                typeof(DisplayMode),
                typeof(PicConItemContainer),
                new PropertyMetadata(DisplayMode.Detailed, new PropertyChangedCallback(OnPicconDisplayModeChanged)));

        /// <summary>
        /// Mirrors the mode into the menu and the toggle button: Simple checks menuSimple and sets
        /// displayModeButton.IsChecked to true, while any other value checks menuDetailed and
        /// leaves the button unchecked. menuCustom is not touched here.
        /// </summary>
        private static void OnPicconDisplayModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;
            DisplayMode mode = (DisplayMode)e.NewValue;

            if (mode == DisplayMode.Simple)
            {
                listContainer.menuSimple.IsChecked = true;
                listContainer.menuDetailed.IsChecked = false;
            }
            else
            {
                listContainer.menuSimple.IsChecked = false;
                listContainer.menuDetailed.IsChecked = true;
            }

            listContainer.displayModeButton.IsChecked = mode == DisplayMode.Simple ? true : false;
        }

        public string PicconSortKey
        {
            get { return (string)GetValue(PicconSortKeyProperty); }
            set { SetValue(PicconSortKeyProperty, value); }
        }

        public static readonly DependencyProperty PicconSortKeyProperty =
            DependencyProperty.Register("PicconSortKey",
                typeof(string),
                typeof(PicConItemContainer),
                new PropertyMetadata("", new PropertyChangedCallback(OnPicconSortKeyChanged)));

        /// <summary>
        /// Checks the sort item whose string Tag equals the new key and unchecks the other key
        /// items; items tagged with a ListSortDirection, and the Separator that the as-cast turns
        /// into null, are left alone. When the key comes from SortMenuItem_Checked the new item is
        /// already checked, so the SortMenuItem_Unchecked raised for the old item finds a key still
        /// checked and, with a direction item checked too, leaves it off. The list is then
        /// re-sorted.
        /// </summary>
        private static void OnPicconSortKeyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;

            foreach (object cp in listContainer.sortOrderContextMenu.Items)
            {
                MenuItem oitem = cp as MenuItem;
                if (oitem != null)
                {
                    if (oitem.Tag is string && (string)oitem.Tag == (string)e.NewValue)
                    {
                        oitem.IsChecked = true;
                    }
                    else if (oitem.Tag is string)
                    {
                        oitem.IsChecked = false;
                    }
                }
            }

            listContainer.SortProcess();
        }

        public ListSortDirection? PicconSortDirection
        {
            get { return (ListSortDirection?)GetValue(PicconSortDirectionProperty); }
            set { SetValue(PicconSortDirectionProperty, value); }
        }

        public static readonly DependencyProperty PicconSortDirectionProperty =
            DependencyProperty.Register("PicconSortDirection",
                typeof(ListSortDirection?),
                typeof(PicConItemContainer),
                new PropertyMetadata(null, new PropertyChangedCallback(OnPicconSortDirectionChanged)));

        /// <summary>
        /// Same pattern as OnPicconSortKeyChanged for the two items tagged with a
        /// ListSortDirection: the one equal to the new direction is checked, the other unchecked,
        /// and key items stay as they are; then the list is re-sorted.
        /// </summary>
        private static void OnPicconSortDirectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;


            foreach (object cp in listContainer.sortOrderContextMenu.Items)
            {
                MenuItem oitem = cp as MenuItem;
                if (oitem != null)
                {
                    if (oitem.Tag is ListSortDirection && (ListSortDirection)oitem.Tag == (ListSortDirection)e.NewValue)
                    {
                        oitem.IsChecked = true;
                    }
                    else if (oitem.Tag is ListSortDirection)
                    {
                        oitem.IsChecked = false;
                    }
                }
            }

            listContainer.SortProcess();
        }

        public int CurrentPicconVersion
        {
            get { return (int)GetValue(CurrentPicconVersionProperty); }
            set { SetValue(CurrentPicconVersionProperty, value); }
        }

        public static readonly DependencyProperty CurrentPicconVersionProperty =
            DependencyProperty.Register("CurrentPicconVersion",
                typeof(int),
                typeof(PicConItemContainer),
                new PropertyMetadata(1, new PropertyChangedCallback(OnCurrentPicconVersionChanged)));

        /// <summary>
        /// A version change only re-runs UpdateList, which shows the rows whose
        /// ModifiedPictureControlVersion equals the new value and collapses the rest.
        /// </summary>
        private static void OnCurrentPicconVersionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;
            listContainer.UpdateList();
        }

        public List<PictureControlParameters> PicconList
        {
            get { return (List<PictureControlParameters>)GetValue(PicconListProperty); }
            set { SetValue(PicconListProperty, value); }
        }

        public static readonly DependencyProperty PicconListProperty =
            DependencyProperty.Register("PicconList",
                typeof(List<PictureControlParameters>),
                typeof(PicConItemContainer),
                new PropertyMetadata(null, new PropertyChangedCallback(OnPicconListChanged)));

        /// <summary>
        /// The list is handed to the list box as ItemsSource directly and then sorted; a null list
        /// clears the source, and SortProcess then returns at once without calling UpdateList.
        /// </summary>
        private static void OnPicconListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;

            listContainer.picconListBox.ItemsSource = e.NewValue as List<PictureControlParameters>;
            listContainer.SortProcess();
        }

        public bool D2XMODEVisibility
        {
            get { return (bool)GetValue(D2XMODEVisibilityProperty); }
            set { SetValue(D2XMODEVisibilityProperty, value); }
        }

        public static readonly DependencyProperty D2XMODEVisibilityProperty =
            DependencyProperty.Register("D2XMODEVisibility",
                typeof(bool),
                typeof(PicConItemContainer),
                new PropertyMetadata(false, new PropertyChangedCallback(OnD2XMODEVisibilityChanged)));

        /// <summary>
        /// The new value itself is not read; the change only re-runs UpdateList, which takes its
        /// D2X decisions from the view model's preferences and camera-image flag.
        /// </summary>
        private static void OnD2XMODEVisibilityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;
            listContainer.UpdateList();
        }

        public bool D2XMODEImage
        {
            get { return (bool)GetValue(D2XMODEImageProperty); }
            set { SetValue(D2XMODEImageProperty, value); }
        }

        public static readonly DependencyProperty D2XMODEImageProperty =
            DependencyProperty.Register("D2XMODEImage",
                typeof(bool),
                typeof(PicConItemContainer),
                new PropertyMetadata(false, new PropertyChangedCallback(OnD2XMODEImageChanged)));

        /// <summary>
        /// As with D2XMODEVisibility, the change triggers UpdateList without the value being read.
        /// </summary>
        private static void OnD2XMODEImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PicConItemContainer listContainer = obj as PicConItemContainer;
            listContainer.UpdateList();
        }
        #endregion
        /// <summary>
        /// モデル変更時のリスト更新処理
        /// </summary>
        public void UpdateList()
        {
            // UpdateList expects DataContext to be a PCUViewModel and every row to have a
            // generated ListBoxItem, since both are dereferenced without checks.
            PCUViewModel vm = this.DataContext as PCUViewModel;
            int currentVersion = vm.Properties.CurrentPicConVersion;

            // First pass: a row is visible only when its ModifiedPictureControlVersion equals
            // CurrentPicconVersion, and a visible row is enabled only when IsSelectable; rows of
            // other versions stay in the source but collapsed, so all versions share one sorted
            // view.
            foreach (object cp in picconListBox.Items)
            {
                PictureControlParameters piccon = cp as PictureControlParameters;
                ListBoxItem item = picconListBox.ItemContainerGenerator.ContainerFromItem(piccon) as ListBoxItem;

                item.Visibility = Visibility.Collapsed;

                if (piccon.ModifiedPictureControlVersion == CurrentPicconVersion)
                {
                    item.Visibility = Visibility.Visible;
                    item.IsEnabled = piccon.IsSelectable;
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }

            // If the current entry, matched by ID and the view model's version, is based on a D2X
            // picture control while D2X mode is hidden in preferences, the first row of the sorted
            // view is selected instead.
            PictureControlParameters basePiccon = null;
            var tmp = vm.Properties.PictureControlList.Where(p => p.PicconID == vm.Properties.CurrentPictureControlID
                && p.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion).ToList();
            if (tmp.Count > 0)
            {
                if (tmp.First().BasePicconName.StartsWith("D2X"))
                {
                    if (!vm.Properties.Preferences.IsD2XModeVisible)
                    {
                        picconListBox.SelectedIndex = 0;
                    }
                }
            }

            // Second pass, in sorted order: marks one row for the separator and re-applies the
            // view model's selection to the rows.
            for (int i = 0; i < picconListBox.Items.Count; i++)
            {
                var cp = picconListBox.Items[i];
                PictureControlParameters piccon = cp as PictureControlParameters;
                ListBoxItem item = picconListBox.ItemContainerGenerator.ContainerFromItem(piccon) as ListBoxItem;

                // Building the template now lets Template.FindName find the "separator" element in
                // rows whose visuals have not been built yet.
                item.ApplyTemplate();

                // basePiccon becomes the first current-version row that is custom when ascending
                // or base when descending, skipping D2X-based rows unless D2X mode is visible and
                // the camera image is D2X; a skipped row sets basePiccon back to null so a later
                // row can still take it. With no direction set, no row qualifies.
                if ((piccon.IsCustomPiccon
                    && PicconSortDirection == ListSortDirection.Ascending)
                    || (piccon.IsBasePiccon
                    && PicconSortDirection == ListSortDirection.Descending))
                {
                    if (piccon.ModifiedPictureControlVersion == CurrentPicconVersion && basePiccon == null)
                    {
                        basePiccon = piccon;
                        if (piccon.BasePicconName.StartsWith("D2X"))
                        {
                            if (!vm.Properties.Preferences.IsD2XModeVisible || !vm.Properties.IsD2XModeCameraImage)
                            {
                                basePiccon = null;
                            }
                        }
                    }
                }

                Grid separator = item.Template.FindName("separator", item) as Grid;
                if (separator != null)
                {
                    // The separator shows only on that one row and only in the default order with
                    // an empty sort key; every other row, and every row under a named key, has it
                    // collapsed.
                    if (piccon == basePiccon && PicconSortKey == "")
                    {
                        separator.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        separator.Visibility = Visibility.Collapsed;
                    }
                }

                // With more than one ID selected in the view model, each matching current-version
                // row is added to the selection with the handler detached, so
                // PicconListSelectionChanged does not rewrite the ID list row by row; a
                // CurrentPictureControlID of -1 marks the multiple selection and also disables
                // rename and delete in the right-click menu.
                if (vm.Properties.SelectedPictureControlIDList.Count > 1
                    && vm.Properties.SelectedPictureControlIDList.Contains(piccon.PicconID)
                    && piccon.ModifiedPictureControlVersion == CurrentPicconVersion)
                {
                    vm.Properties.CurrentPictureControlID = -1;
                    picconListBox.SelectionChanged -= PicconListSelectionChanged;
                    picconListBox.SelectedItems.Add(piccon);
                    picconListBox.SelectionChanged += PicconListSelectionChanged;
                }
                else if (piccon.PicconID == vm.Properties.CurrentPictureControlID && piccon.ModifiedPictureControlVersion == CurrentPicconVersion)
                {
                    // With a single current ID its row is selected only if selectable, and setting
                    // SelectedIndex goes through PicconListSelectionChanged since the handler
                    // stays attached; a D2X-based row while D2X mode is hidden is not selected,
                    // and the current ID is set to 0 instead.
                    if (piccon.IsSelectable)
                    {
                        if (piccon.BasePicconName.StartsWith("D2X") && !vm.Properties.Preferences.IsD2XModeVisible)
                        {
                            vm.Properties.CurrentPictureControlID = 0;
                        }
                        else
                        {
                            picconListBox.SelectedIndex = i;
                        }
                    }
                }
            }

            ScrollToLastIndex();
        }

        public PicConItemContainer()
        {
            InitializeComponent();

            //displayModeButtonの設定
            displayModeContextMenu = new ContextMenu();

            // Headers are localized string IDs looked up through App.GetLang(); Simple and
            // Detailed are checkable so they can show the mode, while the customize item only runs
            // preference editing.
            menuSimple = new MenuItem();
            menuDetailed = new MenuItem();
            menuCustom = new MenuItem();

            menuSimple.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_DISPLAYMODE_SIMPLE");
            menuSimple.Click += menuSimple_Click;
            menuSimple.IsCheckable = true;

            menuDetailed.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_DISPLAYMODE_DETAILED");
            menuDetailed.Click += menuDetailed_Click;
            menuDetailed.IsCheckable = true;

            menuCustom.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_DISPLAYMODE_CUSTOMIZE");
            menuCustom.Click += menuCustom_Click;

            displayModeContextMenu.Items.Add(menuDetailed);
            displayModeContextMenu.Items.Add(menuSimple);
            displayModeContextMenu.Items.Add(new Separator());
            displayModeContextMenu.Items.Add(menuCustom);

            // Custom placement hands positioning to displayModePopup, which puts the popup just
            // below the button.
            displayModeContextMenu.Placement = PlacementMode.Custom;
            displayModeContextMenu.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(displayModePopup);
            displayModeContextMenu.Closed += displayModeContextMenu_Closed;

            //sortButtonの設定
            sortOrderContextMenu = new ContextMenu();

            //メニュー項目の名前、ソート対象、オーダー種別を設定する
            object[] sortKeys = {
                "IDS_PCU_PCLIST_SORT_DEFAULT", "",
                "IDS_PCU_PCLIST_SORT_PCNAME", "Name", 
                "IDS_PCU_PCLIST_SORT_BASEPC", "BasePicconID", 
                "IDS_PCU_PCLIST_SORT_COMMENT", "Comment", 
                "IDS_PCU_PCLIST_SORT_CREATE_DATE", "CreatedNumber",
                "IDS_PCU_PCLIST_SORT_TARGET_PRODUCT", "SavedPictureControlVersion",
                "IDS_PCU_PCLIST_SORT_SHARPEN", "Sharpening.CurrentValue",
                "IDS_PCU_PCLIST_SORT_CLARITY", "Clarity.CurrentValue",
                "IDS_PCU_PCLIST_SORT_CONTRAST", "Contrast.CurrentValue",
                "IDS_PCU_PCLIST_SORT_BRIGHTNESS", "Brightness.CurrentValue",
                "IDS_PCU_PCLIST_SORT_SATURATION", "Saturation.CurrentValue",
                "IDS_PCU_PCLIST_SORT_HUE", "Hue.CurrentValue",
                "-", "",
                "IDS_PCU_PCLIST_SORT_ASC", ListSortDirection.Ascending,
                "IDS_PCU_PCLIST_SORT_DESC", ListSortDirection.Descending,
            };

            // sortKeys holds pairs of header string ID and Tag, so its 30 entries give 15 menu
            // entries: twelve key items with a string property path as Tag, one separator, and two
            // direction items tagged with a ListSortDirection. The default item's Tag is the empty
            // string, which SortProcess treats as sorting by CreatedNumber alone; paths such as
            // "Sharpening.CurrentValue" name a nested property.
            for (int i = 0; i < sortKeys.Count() / 2; i++)
            {
                string headerTag = sortKeys[i * 2] as string;
                object contentTag = sortKeys[i * 2 + 1];
                object item = null;
                // A "-" header produces a Separator, and its paired empty Tag is dropped.
                if (headerTag == "-")
                {
                    item = new Separator();
                }
                else
                {
                    // Every other pair becomes a checkable item whose Checked and Unchecked
                    // handlers apply the sort change and keep one key and one direction checked.
                    item = new MenuItem();
                    (item as MenuItem).IsCheckable = true;
                    (item as MenuItem).Header = App.GetLang().GetLocalizedString(headerTag);

                    (item as MenuItem).Tag = contentTag;

                    (item as MenuItem).Checked += SortMenuItem_Checked;
                    (item as MenuItem).Unchecked += SortMenuItem_Unchecked;
                }
                sortOrderContextMenu.Items.Add(item);
            }
            sortOrderContextMenu.Closed += sortOrderContextMenu_Closed;

            // Custom placement hands positioning to sortOrderPopup, which puts the popup just
            // below the sort button.
            sortOrderContextMenu.Placement = PlacementMode.Custom;
            sortOrderContextMenu.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(sortOrderPopup);

            // The key starts as "" (the default order), which checks no item: the label starts as that item's.
            sortButton.Content = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_SORT_DEFAULT");
            // UpdateButtonLabel changes the label only when a key item is checked, so the default
            // label set above stays.
            UpdateButtonLabel();
        }

        /// <summary>
        /// Marking the press handled keeps the toggle button from acting on it, so the press only
        /// opens or closes the popup.
        /// </summary>
        private void displayModeButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            HandleDisplayModeButton();
        }

        private void displayModeButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Enter get the same treatment as a mouse press; other keys pass on to the
            // button.
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                e.Handled = true;
                HandleDisplayModeButton();
            }
        }

        private void HandleDisplayModeButton()
        {
            // Each call flips the open state, so a second press while the popup is open closes it.
            displayModeContextOpenState = !displayModeContextOpenState;
            displayModeContextMenu.PlacementTarget = displayModeButton;
            displayModeContextMenu.IsOpen = displayModeContextOpenState;

            PCUViewModel vm = this.DataContext as PCUViewModel;
            // The item for the view model's current mode is checked; the other item is not
            // unchecked here, and modes other than Detailed and Simple check nothing.
            switch (vm.Properties.PicconDisplayMode)
            {
                case DisplayMode.Detailed:
                    menuDetailed.IsChecked = true;
                    break;

                case DisplayMode.Simple:
                    menuSimple.IsChecked = true;
                    break;

                default:
                    break;
            }
        }

        private void menuCustom_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;

            // Runs the view model's EditPreference command only when CanExecute allows it; the
            // display mode itself is not changed.
            if (vm.EditPreference.CanExecute(null))
            {
                vm.EditPreference.Execute(null);
            }
        }

        private void menuDetailed_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;

            // Only the view model's mode is written here; the check marks are set by
            // OnPicconDisplayModeChanged, which runs only when this control's PicconDisplayMode
            // changes.
            vm.Properties.PicconDisplayMode = DisplayMode.Detailed;
        }
        private void menuSimple_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;

            vm.Properties.PicconDisplayMode = DisplayMode.Simple;
        }

        private void PicconListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the list box selection valid and pushes it into the view model: an emptied
            // selection is restored, disallowed additions are removed, a right-click menu is built
            // for a single selection, unsaved edits may be saved, and the current ID, selected ID
            // list and CanChangeProduct are rewritten.
            PCUViewModel vm = this.DataContext as PCUViewModel;

            //選択解除を阻止する
            if (picconListBox.SelectedItems.Count == 0)
            {
                // The removed row is selected again; if it belongs to another version, the
                // current-version entry with the same ID is chosen, and First throws if there is
                // none. Setting SelectedItem re-enters this handler with one item selected, which
                // does the usual work, so this call returns right after.
                if (e.RemovedItems.Count > 0)
                {
                    PictureControlParameters pp = e.RemovedItems[0] as PictureControlParameters;
                    if (pp.ModifiedPictureControlVersion != vm.Properties.CurrentPicConVersion)
                    {
                        pp = vm.Properties.PictureControlList.Where(
                            p => p.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion
                            && p.PicconID == pp.PicconID).First();
                    }
                    this.picconListBox.SelectedItem = pp;
                }
                ScrollToLastIndex();
                return;
            }

            // Added items are taken back out, with the handler detached so no nested call runs,
            // when they are not selectable, belong to another version, or are D2X-based while the
            // version is not 1, D2X mode is hidden or the camera image is not D2X. These removals
            // can leave the selection empty, and the current ID below is then left as it was.
            foreach (var c in e.AddedItems)
            {
                PictureControlParameters p = c as PictureControlParameters;
                if (!p.IsSelectable || p.ModifiedPictureControlVersion != vm.Properties.CurrentPicConVersion
                    || (p.BasePicconName.StartsWith("D2X") && (vm.Properties.CurrentPicConVersion != 1 || !vm.Properties.Preferences.IsD2XModeVisible || !vm.Properties.IsD2XModeCameraImage)))
                {
                    picconListBox.SelectionChanged -= PicconListSelectionChanged;
                    picconListBox.SelectedItems.Remove(p);
                    picconListBox.SelectionChanged += PicconListSelectionChanged;
                }
            }

            PictureControlParameters prevPP = null;

            //右クリックメニュー自動生成
            if (picconListBox.SelectedItems.Count == 1)
            {
                // prevPP is the sole selected item and stays null for none or several; the save
                // check and CanChangeProduct below depend on it.
                prevPP = picconListBox.SelectedItem as PictureControlParameters;

                // Rename runs with the right-clicked item, comment runs with no parameter, and
                // delete is bound to the view model's Delete command; the order of adding fixes
                // the indexes 0 and 2 that PicConItemContainer_ContextMenuOpening uses.
                var ctxMenu = new ContextMenu();
                MenuItem menu_rename = new MenuItem();
                MenuItem menu_comment = new MenuItem();
                MenuItem menu_delete = new MenuItem();

                menu_rename.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_CONTEXTMENU_RENAME");
                menu_comment.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_CONTEXTMENU_COMMENT");
                menu_delete.Header = App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_CONTEXTMENU_DELETE");

                menu_rename.Click += menu_rename_Click;
                menu_comment.Click += menu_comment_Click;
                menu_delete.Command = vm.Delete;

                ctxMenu.Items.Add(menu_rename);
                ctxMenu.Items.Add(menu_comment);
                ctxMenu.Items.Add(menu_delete);

                // The context menu is rebuilt whenever exactly one item becomes selected; its
                // handlers are attached once.
                this.ContextMenu = ctxMenu;
                this.ContextMenuClosing -= PicConItemContainer_ContextMenuClosing;
                this.ContextMenuOpening -= PicConItemContainer_ContextMenuOpening;
                this.ContextMenuClosing += PicConItemContainer_ContextMenuClosing;
                this.ContextMenuOpening += PicConItemContainer_ContextMenuOpening;
            }

            // Unsaved edits of the single current entry (ID not -1, IsModified set) are dealt with
            // when the selection moves to a different ID or away from a single item. saveAsNew
            // holds when the edited entry is a base one or was saved for a version other than the
            // current one. When GetDistinctPicconCount() has reached PICCONDATA_MAXCOUNT and, for
            // example, a base entry was edited, only the over-limit error is shown and nothing is
            // saved.
            if (vm.Properties.CurrentPictureControlID != -1 && vm.Properties.PictureControlParameters.IsModified)
            {
                if ((prevPP == null) || (prevPP.PicconID != vm.Properties.PictureControlParameters.PicconID))
                {
                    bool saveAsNew = vm.Properties.PictureControlParameters.IsBasePiccon
                        || vm.Properties.PictureControlParameters.SavedPictureControlVersion != vm.Properties.CurrentPicConVersion;

                    if (vm.GetDistinctPicconCount() >= PCUViewModel.PICCONDATA_MAXCOUNT && saveAsNew != false)
                    {
                        MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_IMPORT_OVERLIMIT"), App.GetLang().GetLocalizedString("IDS_PCU_ERROR"), MessageBoxButton.OK);
                    }
                    else if (MessageBox.Show(App.AppMainWindow, App.GetLang().GetLocalizedString("IDS_PCU_WARNING_CONFIRM_SAVE"), App.GetLang().GetLocalizedString("IDS_PCU_CONFIRM"), MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        if (saveAsNew)
                        {
                            if (vm.SaveAsNew.CanExecute(null))
                            {
                                vm.SaveAsNew.Execute(null);
                            }
                        }
                        else
                        {
                            if (vm.Save.CanExecute(null))
                            {
                                vm.Save.Execute(null);
                            }
                        }
                    }

                    // Whatever the answer, the main window is activated again and IsModified is
                    // cleared, so declining leaves the edits unsaved and they are not offered for
                    // saving again.
                    App.AppMainWindow.Activate();
                    vm.Properties.PictureControlParameters.IsModified = false;
                }
            }
            // One selected item becomes the current ID and SelectedPicconChanged is raised;
            // several set the ID to -1; none leaves it untouched.
            if (this.picconListBox.SelectedItems.Count == 1)
            {
                vm.Properties.CurrentPictureControlID = prevPP.PicconID;
                if (SelectedPicconChanged != null)
                {
                    SelectedPicconChanged(this, EventArgs.Empty);
                }
            }
            else if (this.picconListBox.SelectedItems.Count > 1)
            {
                vm.Properties.CurrentPictureControlID = -1;
            }

            // Only current-version entries go into the ID list, so rows of other versions still in
            // the selection are not reported.
            List<int> picconIDList = new List<int>();

            foreach (object p in this.picconListBox.SelectedItems)
            {
                PictureControlParameters tmpPP = p as PictureControlParameters;
                if (tmpPP.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion)
                {
                    picconIDList.Add((p as PictureControlParameters).PicconID);
                }
            }

            vm.Properties.SelectedPictureControlIDList = picconIDList;

            // Changing the product is blocked for a multiple selection, for a D2XMODE-based entry
            // under version 1 and for a FLAT-based entry under version 2; otherwise it is allowed,
            // including when nothing is selected.
            if (this.picconListBox.SelectedItems.Count > 1
                || (prevPP != null && prevPP.BasePicconName.StartsWith("D2XMODE") && vm.Properties.CurrentPicConVersion == 1)
                || (prevPP != null && prevPP.BasePicconName == "FLAT" && vm.Properties.CurrentPicConVersion == 2))
            {
                vm.Properties.CanChangeProduct = false;
            }
            else
            {
                vm.Properties.CanChangeProduct = true;
            }

            ScrollToLastIndex();
        }

        private void menu_comment_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            // Unlike rename, the comment command runs with a null parameter.
            if (vm.ContextMenuComment.CanExecute(null))
            {
                vm.ContextMenuComment.Execute(null);
            }
        }

        private void menu_rename_Click(object sender, RoutedEventArgs e)
        {
            // Passes the item that was under the pointer when the menu opened rather than the
            // selection; CanExecute receives the same item.
            PCUViewModel vm = this.DataContext as PCUViewModel;
            //右クリックの作用はすべてコマンド実行
            if (vm.ContextMenuRename.CanExecute(contextMenuOpener))
            {
                vm.ContextMenuRename.Execute(contextMenuOpener);
            }
        }

        private void PicConItemContainer_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Walks up the visual tree from the clicked element to the enclosing ListBoxItem to
            // learn which row was right-clicked; a click outside every row ends with null.
            DependencyObject obj = (DependencyObject)e.OriginalSource;

            while (obj != null && !(obj is ListBoxItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj != null)
            {
                this.contextMenuOpener = (PictureControlParameters)this.picconListBox.ItemContainerGenerator.ItemFromContainer(obj);

                // A right-click on an unselected row selects only that row first. The following
                // call with null event data never reads it: with at most one row now selected its
                // condition fails, so its only effect is clearing dragStartPos.
                if (!this.picconListBox.SelectedItems.Contains(contextMenuOpener))
                {
                    this.picconListBox.SelectedItem = contextMenuOpener;
                    picconListBox_MouseLeftButtonUp(sender, null);
                }
            }
            else
            {
                this.contextMenuOpener = null;
            }

            //コンテキストメニューをスタンダードピクチャーコントロールには設定しない
            if (this.contextMenuOpener == null || this.contextMenuOpener.IsBasePiccon)
            {
                // Handling the event suppresses the menu for clicks outside rows and for base
                // entries; an entry whose ViewPanel is disabled gets no menu either, though the
                // item states below are still set.
                e.Handled = true;
            }
            else
            {
                if (!this.contextMenuOpener.ViewPanel.IsEnabled)
                {
                    e.Handled = true;
                }

                //右クリックメニューの活性条件
                PCUViewModel vm = this.DataContext as PCUViewModel;

                // Items are reached by position, 0 for rename and 2 for delete; both are disabled
                // while the current ID is negative, which is how a multiple selection is marked.
                // This handler is attached only after a menu was assigned, so base.ContextMenu is
                // set here.
                MenuItem menu_rename = (MenuItem)base.ContextMenu.Items.GetItemAt(0);
                menu_rename.IsEnabled = (vm.Properties.CurrentPictureControlID < 0) ? false : true;

                MenuItem menu_delete = (MenuItem)base.ContextMenu.Items.GetItemAt(2);
                menu_delete.IsEnabled = (vm.Properties.CurrentPictureControlID < 0) ? false : true;
            }

            // The flag is set even when the menu was suppressed.
            RightClickContextMenuOpening = true;
        }

        private void PicConItemContainer_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // A new timer starts on each close, and its one Tick clears the flag and stops it.
            DispatcherTimer timer = new DispatcherTimer();
            // The 200 ms delay keeps the flag set for mouse moves that arrive just after the menu
            // closes, so those moves start no drag.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += contextCloseTimer_Tick;
            timer.Start();
        }

        private void contextCloseTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            RightClickContextMenuOpening = false;
        }

        private void ScrollToLastIndex()
        {
            // Scrolls to the last entry in the enumeration order of SelectedItems, which need not
            // be the lowest row; an empty selection leaves the scroll position alone.
            if (picconListBox.SelectedItems.Count == 0)
            {
                return;
            }

            object lastItem = null;
            foreach (object piccon in picconListBox.SelectedItems)
            {
                lastItem = piccon;
            }

            picconListBox.ScrollIntoView(lastItem);
        }

        private void SortProcess()
        {
            // With no source there is nothing to sort, so UpdateList and the label update are
            // skipped too.
            if (picconListBox.ItemsSource == null)
            {
                return;
            }

            if (collectionView != null)
            {
                // Clearing first stops descriptions from piling up when the same source's view is
                // fetched again, and resets the old view when the source has changed.
                collectionView.SortDescriptions.Clear();
            }

            collectionView = CollectionViewSource.GetDefaultView(picconListBox.ItemsSource) as CollectionView;

            // A named key sorts by that property path with CreatedNumber as tie-breaker, both in
            // PicconSortDirection; key "Name" with Descending orders by Name descending and, among
            // equal names, by CreatedNumber descending. PicconSortDirection must have a value
            // here, as casting a null ListSortDirection? throws.
            if (PicconSortKey != "")
            {
                collectionView.SortDescriptions.Add(new SortDescription(PicconSortKey, (ListSortDirection)PicconSortDirection));
                collectionView.SortDescriptions.Add(new SortDescription("CreatedNumber", (ListSortDirection)PicconSortDirection));
            }
            else
            {
                //デフォルトでは昇順、降順が使用時に変動する
                collectionView.SortDescriptions.Add(new SortDescription("CreatedNumber", (ListSortDirection)PicconSortDirection));
            }

            // A new source or sort drops the item containers; UpdateList reads every one of them,
            // and the list makes them again only on a layout pass.
            picconListBox.UpdateLayout();
            UpdateList();
            UpdateButtonLabel();
        }

        private void UpdateButtonLabel()
        {
            // The label takes the header of the first checked key item; direction items do not
            // change it, and with no key item checked the label keeps its last text.
            foreach (object cp in sortOrderContextMenu.Items)
            {
                MenuItem item = cp as MenuItem;
                if (item != null)
                {
                    if (item.IsChecked && item.Tag is string)
                    {
                        sortButton.Content = item.Header;
                        break;
                    }
                }
            }
        }

        private void SortMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            //checked→Click->UnCheckedの順番から、他のチェックを外してからソートキーを変更するため再ソートは起こらない
            sortOrderContextMenu.SetValue(ContextMenu.IsOpenProperty, false);

            // A string Tag sets the sort key, otherwise the Tag is a ListSortDirection and sets
            // the direction; either assignment runs its property callback and so re-sorts, unless
            // the value is unchanged.
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                if (item.Tag is string)
                {
                    PicconSortKey = item.Tag as string;
                }
                else
                {
                    PicconSortDirection = (ListSortDirection)item.Tag;
                }
            }
        }

        private void SortMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            // Keeps one key item and one direction item checked: after any uncheck the menu is
            // scanned, and if no key item or no direction item is still checked, the sender is
            // checked again. Clicking the checked key item therefore cannot clear it; the re-check
            // raises Checked, which assigns the same key and causes no re-sort.
            bool keyChecked = false;
            bool descChecked = false;
            foreach (object cp in sortOrderContextMenu.Items)
            {
                MenuItem item = cp as MenuItem;
                if (item != null)
                {
                    if (item.IsChecked)
                    {
                        if (item.Tag is string)
                        {
                            keyChecked = true;
                        }
                        else
                        {
                            descChecked = true;
                        }
                    }
                }
            }

            if (!keyChecked || !descChecked)
            {
                //変更されたらチェックを元に戻す
                MenuItem sendItem = sender as MenuItem;
                sendItem.IsChecked = true;
            }
        }

        private void displayModeContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            displayModeContextOpenState = false;
        }

        private void sortOrderContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            sortButtonContextOpenState = false;
        }

        private void sortButton_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as the display-mode button: each click flips the state, and Closed
            // resets it so that after the menu was dismissed elsewhere the next click opens it
            // again.
            sortButtonContextOpenState = !sortButtonContextOpenState;
            sortOrderContextMenu.PlacementTarget = sortButton;
            sortOrderContextMenu.IsOpen = sortButtonContextOpenState;
        }

        public CustomPopupPlacement[] displayModePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Puts the popup's top-left corner at the button's left edge one button height down,
            // just below the button; for a 24-pixel-high button the offset is (0, 24). The other
            // parameters are not used.
            Point popupOffset = new Point(0, 0);
            popupOffset.Y += displayModeButton.ActualHeight;

            CustomPopupPlacement newPopour =
                new CustomPopupPlacement(popupOffset, PopupPrimaryAxis.Vertical);

            CustomPopupPlacement[] arPlacement =
                new CustomPopupPlacement[] { newPopour };

            return arPlacement;
        }

        public CustomPopupPlacement[] sortOrderPopup(Size popupSize, Size targetSize, Point offset)
        {
            // Same placement as displayModePopup, measured from the sort button.
            Point popupOffset = new Point(0, 0);
            popupOffset.Y += sortButton.ActualHeight;

            CustomPopupPlacement newPopour =
                new CustomPopupPlacement(popupOffset, PopupPrimaryAxis.Vertical);

            CustomPopupPlacement[] arPlacement =
                new CustomPopupPlacement[] { newPopour };

            return arPlacement;
        }

        private void ImportFile_Button_Click(object sender, RoutedEventArgs e)
        {
            // The import commands run only when their CanExecute allows; this control does nothing
            // else with them.
            PCUViewModel vm = this.DataContext as PCUViewModel;
            if (vm.ImportPicconFile.CanExecute(null))
            {
                vm.ImportPicconFile.Execute(null);
            }
        }

        private void ImportMemoryCard_Button_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            if (vm.ImportPicconFileMemoryCard.CanExecute(null))
            {
                vm.ImportPicconFileMemoryCard.Execute(null);
            }
        }

        private ListBoxItem GetPicconItemAt(Point pt)
        {
            // Hit-tests the list box at a point in its own coordinates and returns the enclosing
            // ListBoxItem found by PCUHelper.FindVisualParent, or null when nothing is hit.
            IInputElement element = this.picconListBox.InputHitTest(pt);
            if (element != null)
            {
                return PCUHelper.FindVisualParent<ListBoxItem>(element as FrameworkElement);
            }
            return null;
        }

        private void picconListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = GetPicconItemAt(e.GetPosition(this.picconListBox));
            if (item == null)
            {
                dragStartPos = null;
                return;
            }

            // The press point serves both drag detection and the same-row check in
            // picconListBox_MouseLeftButtonUp.
            dragStartPos = e.GetPosition(this.picconListBox);
            var nowSelectingItem = GetPicconItemAt(e.GetPosition(this.picconListBox));

            //複数選択中にクリックしたとき、リストの先頭1件以外は選択状態を変更できないような挙動にしたい。
            //ただし、ドラッグしたときは例外
            if (Keyboard.Modifiers == ModifierKeys.None
                && nowSelectingItem.IsSelected
                && this.picconListBox.SelectedItems.Count > 1)
            {
                // Handling the press stops the list box from narrowing a multiple selection to the
                // clicked row right away, so a drag can carry the whole selection; if no drag
                // follows, the release handler does the narrowing.
                e.Handled = true;
            }
        }

        private void picconListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A plain click on a row of a multiple selection, pressed and released over the same
            // row, narrows the selection to that row; a release over another row, or after a press
            // outside rows, changes nothing. The new selection goes through
            // PicconListSelectionChanged.
            if (Keyboard.Modifiers == ModifierKeys.None
                && this.picconListBox.SelectedItems.Count > 1
                && dragStartPos != null)
            {
                var currentPoint = e.GetPosition(this.picconListBox);
                var previousDragStartPos = (Point)dragStartPos;
                ListBoxItem nowSelectingItem = GetPicconItemAt(currentPoint);
                ListBoxItem oldSelectingItem = GetPicconItemAt(previousDragStartPos);
                if (nowSelectingItem == oldSelectingItem)
                {
                    var vm = this.DataContext as PCUViewModel;
                    //選択状態を実際に変更
                    var selectedPicconParameters = (this.picconListBox.ItemContainerGenerator.ItemFromContainer(nowSelectingItem) as PictureControlParameters);
                    // The list box stays in Single mode only while the one item is set, then
                    // returns to Extended.
                    this.picconListBox.SelectionMode = SelectionMode.Single;
                    this.picconListBox.SelectedItem = selectedPicconParameters;
                    this.picconListBox.SelectionMode = SelectionMode.Extended;
                }
            }

            // Every release ends any pending drag.
            dragStartPos = null;
        }

        private void picconListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Marks the move handled and starts nothing unless the left button is down without the
            // right, a press on a row was recorded, and no right-click menu opened within the last
            // 200 ms.
            if (e.LeftButton != MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed || dragStartPos == null || RightClickContextMenuOpening)
            {
                e.Handled = true;
                return;
            }

            Point p1 = e.GetPosition(this.picconListBox);

            //テキストボックスへのフォーカスを外すためのクリックイベントのドラッグドロップを抑止する。

            if (e.OriginalSource is TextBox && (e.OriginalSource as TextBox).IsKeyboardFocused)
            {
                // Returning without marking the event handled leaves the move to the text box.
                return;
            }

            Vector diff = (Point)dragStartPos - p1;

            // A drag starts once the pointer has moved beyond the system minimum drag distance on
            // either axis from the press point; with both minimums at 4, a move of (5, 0) starts
            // one and (3, 3) does not.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                PCUViewModel vm = this.DataContext as PCUViewModel;

                List<PictureControlParameters> dragItems = new List<PictureControlParameters>();

                // Only current-version entries of the selection are dragged.
                foreach (object p in this.picconListBox.SelectedItems)
                {
                    PictureControlParameters tmpPP = p as PictureControlParameters;
                    if (tmpPP.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion)
                    {
                        dragItems.Add((p as PictureControlParameters));
                    }
                }

                // No drag starts while the right-click menu is visible.
                if (this.ContextMenu != null && this.ContextMenu.IsVisible)
                {
                    e.Handled = true;
                    return;
                }

                // PCUHelper's shared flags refuse a drag while one is running or when cancelling
                // was requested; DoingDragDrop is set around the command so moves arriving during
                // it are refused.
                if (PCUHelper.DoingDragDrop || PCUHelper.ShouldCancelDragDrop)
                {
                    e.Handled = true;
                    return;
                }

                PCUHelper.DoingDragDrop = true;
                vm.DoDragOutPicconFile.Execute(dragItems);
                PCUHelper.DoingDragDrop = false;
            }
            else
            {
                // Below the threshold the move is left unhandled for the list box's own
                // processing.
                e.Handled = false;
            }
        }
    }
}
