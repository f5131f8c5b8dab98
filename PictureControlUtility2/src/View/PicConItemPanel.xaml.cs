/*
 * Hosts one picture control entry, bound through DataContext as a PictureControlParameters, and
 * lets the user rename it or edit its comment in place. A click on one of four label buttons, or a
 * call to doNameChange or doCommentChange, shows a matching text box. Enter, Escape and focus loss
 * then check, revert or commit the text. Committed text goes to the bound item, to
 * CurrentPicconParam and to every PictureControlList entry with the same PicconID. Property
 * callbacks enable the edit buttons only for the current ID, keep the container's list box
 * selection in step, and show or collapse rows whose base name starts with "D2X".
 */
using PictureControlUtility2.View.CustomControl;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace PictureControlUtility2.View
{
    public partial class PicConItemPanel
    {
        /// <summary>
        /// Mode defaults to DisplayMode.Simple and has no change callback, so nothing in this class
        /// reacts when it changes.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(DisplayMode), typeof(PicConItemPanel), new PropertyMetadata(DisplayMode.Simple));

        /// <summary>
        /// ShowThumbnail and ShowParameters are registered without metadata, so both default to
        /// false and have no callback.
        /// </summary>
        public static readonly DependencyProperty ShowThumbnailProperty = DependencyProperty.Register("ShowThumbnail", typeof(bool), typeof(PicConItemPanel));

        public static readonly DependencyProperty ShowParametersProperty = DependencyProperty.Register("ShowParameters", typeof(bool), typeof(PicConItemPanel));

        /// <summary>
        /// Defaults to true, and any change reruns D2XModeCheck. That check reads view model state
        /// and never reads this property's own value.
        /// </summary>
        public static readonly DependencyProperty ShowD2XModeProperty = DependencyProperty.Register("ShowD2XMode", typeof(bool), typeof(PicConItemPanel), new PropertyMetadata(true, OnShowD2XModeChanged));

        /// <summary>
        /// Defaults to -1, so the callback first runs once a value other than -1 is set.
        /// </summary>
        public static readonly DependencyProperty CurrentPicconIDProperty = DependencyProperty.Register("CurrentPicconID", typeof(int), typeof(PicConItemPanel), new PropertyMetadata(-1, OnCurrentPicconIDChanged));

        /// <summary>
        /// The change callback is empty, so setting this only stores the object. The focus-loss
        /// handler writes the edited name or comment through it directly.
        /// </summary>
        public static readonly DependencyProperty CurrentPicconParamProperty = DependencyProperty.Register("CurrentPicconParam", typeof(PictureControlParameters), typeof(PicConItemPanel), new PropertyMetadata(null, OnCurrentPicconParamChanged));

        /// <summary>
        /// Defaults to 1, and a change reruns D2XModeCheck. That check compares the view model's
        /// CurrentPicConVersion with 1 rather than reading this value.
        /// </summary>
        public static readonly DependencyProperty CurrentPicconVersionProperty = DependencyProperty.Register("CurrentPicconVersion", typeof(int), typeof(PicConItemPanel), new PropertyMetadata(1, OnCurrentPicconVersionChanged));

        /// <summary>
        /// Defaults to true, and a change reruns D2XModeCheck, like ShowD2XMode and
        /// CurrentPicconVersion.
        /// </summary>
        public static readonly DependencyProperty IsD2XImageProperty = DependencyProperty.Register("IsD2XImage", typeof(bool), typeof(PicConItemPanel), new PropertyMetadata(true, IsD2XImageChanged));
        public DisplayMode Mode
        {
            get
            {
                return (DisplayMode)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        }

        public bool ShowThumbnail
        {
            get
            {
                return (bool)GetValue(ShowThumbnailProperty);
            }
            set
            {
                SetValue(ShowThumbnailProperty, value);
            }
        }

        public bool ShowParameters
        {
            get
            {
                return (bool)GetValue(ShowParametersProperty);
            }
            set
            {
                SetValue(ShowParametersProperty, value);
            }
        }

        public bool ShowD2XMode
        {
            get
            {
                return (bool)GetValue(ShowD2XModeProperty);
            }
            set
            {
                SetValue(ShowD2XModeProperty, value);
            }
        }

        static void OnShowD2XModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as PicConItemPanel;
            view.D2XModeCheck();
        }

        public int CurrentPicconID
        {
            get
            {
                return (int)GetValue(CurrentPicconIDProperty);
            }
            set
            {
                SetValue(CurrentPicconIDProperty, value);
            }
        }
        /// <summary>
        /// Editing is allowed only on the panel whose item has the new current ID. For example, a
        /// new value of 3 enables the four buttons on the panel bound to PicconID 3 and disables
        /// them everywhere else.
        /// </summary>
        static void OnCurrentPicconIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as PicConItemPanel;
            var pcp = view.DataContext as PictureControlParameters;
            // Without a bound item there is no PicconID to compare, so the buttons keep their
            // previous state.
            if (pcp == null)
            {
                return;
            }
            // 編集受付
            bool enable = (int)e.NewValue == pcp.PicconID;
            view.simpleNameButton.IsEnabled = enable;
            view.simpleCommentButton.IsEnabled = enable;
            view.detailNameButton.IsEnabled = enable;
            view.detailCommentButton.IsEnabled = enable;

            // PictureControlのリストビューを追いかける
            var viewmodel = App.AppMainWindow.DataContext as PCUViewModel;
            // The list box selection follows only when the item is the current one, the panel is
            // visible and the item's ModifiedPictureControlVersion matches the view model's
            // CurrentPicConVersion.
            if (enable && view.Visibility == Visibility.Visible && pcp.ModifiedPictureControlVersion == viewmodel.Properties.CurrentPicConVersion)
            {
                var container = PCUHelper.FindVisualParent<PicConItemContainer>(view);
                // Assigning only when the selection differs leaves an already matching selection
                // untouched.
                if (container.picconListBox.SelectedItem != pcp)
                {
                    container.picconListBox.SelectedItem = pcp;
                }
            }
        }

        public PictureControlParameters CurrentPicconParam
        {
            get
            {
                return (PictureControlParameters)GetValue(CurrentPicconParamProperty);
            }
            set
            {
                SetValue(CurrentPicconParamProperty, value);
            }
        }
        static void OnCurrentPicconParamChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        public int CurrentPicconVersion
        {
            get
            {
                return (int)GetValue(CurrentPicconVersionProperty);
            }
            set
            {
                SetValue(CurrentPicconVersionProperty, value);
            }
        }
        static void OnCurrentPicconVersionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as PicConItemPanel;
            view.D2XModeCheck();
        }

        public bool IsD2XImage
        {
            get
            {
                return (bool)GetValue(IsD2XImageProperty);
            }
            set
            {
                SetValue(IsD2XImageProperty, value);
            }
        }
        static void IsD2XImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as PicConItemPanel;
            view.D2XModeCheck();
        }
        public PicConItemPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler does not set e.Handled, so the wheel event keeps routing to ancestor
        /// elements.
        /// </summary>
        private void Root_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // PicConのRootでは何もしない。
        }
        #region 名称変更

        /// <summary>
        /// ピクコンの名称変更のために、テキストボックスにフォーカス（レンダリング）する
        /// </summary>
        private void textLabel_Click(object sender, EventArgs e)
        {
            var thisButton = sender as Button;
            var pcp = this.DataContext as PictureControlParameters;
            TextBox control = null;
            // If any of the four edit boxes is already open, the click is ignored. This keeps one
            // edit active at a time and stops an open edit from being overwritten.
            if (simpleCommentTextBox.Visibility == Visibility.Visible || simpleNameTextBox.Visibility == Visibility.Visible ||
                detailCommentTextBox.Visibility == Visibility.Visible || detailNameTextBox.Visibility == Visibility.Visible)
            {
                return;
            }
            // The button's Name picks which box opens and whether it is filled from Name or
            // Comment. Filling it from the bound item discards text left over from an earlier
            // edit.
            switch (thisButton.Name)
            {
                case "simpleNameButton":
                    control = simpleNameTextBox;
                    control.Text = pcp.Name;
                    break;
                case "simpleCommentButton":
                    control = simpleCommentTextBox;
                    control.Text = pcp.Comment;
                    break;
                case "detailNameButton":
                    control = detailNameTextBox;
                    control.Text = pcp.Name;
                    break;
                case "detailCommentButton":
                    control = detailCommentTextBox;
                    control.Text = pcp.Comment;
                    break;
            }
            // Focus followed by SelectAll means the first keystroke replaces the whole old value.
            control.Visibility = Visibility.Visible;
            control.Focus();
            control.SelectAll();
        }
        #endregion
        /// <summary>
        /// Only items whose BasePicconName starts with "D2X" are changed here; the visibility of
        /// other items is never touched. Such an item's whole ListBoxItem row is visible only when
        /// Preferences.IsD2XModeVisible and IsD2XModeCameraImage are both true and
        /// CurrentPicConVersion equals 1. Otherwise the row is collapsed and frees its space.
        /// </summary>
        private void D2XModeCheck()
        {
            var pc = this.DataContext as PictureControlParameters;
            var vm = App.AppMainWindow.DataContext as PCUViewModel;
            if (pc == null)
            {
                return;
            }
            if (pc.BasePicconName.StartsWith("D2X"))
            {
                var lvi = PCUHelper.FindVisualParent<ListBoxItem>(this);
                if (vm.Properties.Preferences.IsD2XModeVisible && vm.Properties.IsD2XModeCameraImage && vm.Properties.CurrentPicConVersion == 1)
                {
                    lvi.Visibility = Visibility.Visible;
                }
                else
                {
                    lvi.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region 入力チェック
        /// <summary>
        /// Accepts only non-empty text made of printable ASCII, from space (0x20) through tilde
        /// (0x7E). For example, "Look 2" passes, while "", a tab character or "é" fail.
        /// </summary>
        internal static bool IsValidName(string name)
        {
            if (name == "")
            {
                return false;
            }
            foreach (char c in name)
            {
                if (c < ' ' || '~' < c)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// For a name box, Enter with invalid text returns and keeps the edit open. Valid names and
        /// any comment text clear keyboard focus to end the edit.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            var pcp = this.DataContext as PictureControlParameters;

            if (e.Key == Key.Return)
            {
                switch (tb.Name)
                {
                    case "simpleNameTextBox":
                    case "detailNameTextBox":
                        if (!IsValidName(tb.Text))
                        {
                            return;
                        }

                        Keyboard.ClearFocus();
                        break;
                    case "simpleCommentTextBox":
                    case "detailCommentTextBox":
                        Keyboard.ClearFocus();
                        break;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape first restores the box text from the bound item, so anything that later
                // reads the box sees the original value.
                switch (tb.Name)
                {
                    case "simpleNameTextBox":
                        simpleNameTextBox.Text = pcp.Name;
                        break;
                    case "simpleCommentTextBox":
                        simpleCommentTextBox.Text = pcp.Comment;
                        break;
                    case "detailNameTextBox":
                        detailNameTextBox.Text = pcp.Name;
                        break;
                    case "detailCommentTextBox":
                        detailCommentTextBox.Text = pcp.Comment;
                        break;
                }
                Keyboard.ClearFocus();
            }
        }
        /// <summary>
        /// In WPF, setting Handled on a preview focus-loss event cancels the focus change. An
        /// invalid name therefore keeps focus in its box, even against Keyboard.ClearFocus. Comment
        /// boxes accept any text and are never held.
        /// </summary>
        private void textbox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBox;
            switch (tb.Name)
            {
                case "simpleNameTextBox":
                case "detailNameTextBox":
                    if (!IsValidName(tb.Text))
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion
        /// <summary>
        /// 名称編集完了
        /// 名称編集テキストボックスを開いて、クリックすると発火
        /// </summary>
        private void textBox_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // コンテキストメニュー時は何もしない
            var tb = sender as TextBox;
            // When focus moves to a context menu, the box stays open and nothing is committed.
            if (e.NewFocus is ContextMenu)
            {
                return;
            }
            // The box is hidden before the text is checked and is shown again only if a name fails
            // the check.
            tb.Visibility = Visibility.Hidden;
            var pcp = this.DataContext as PictureControlParameters;
            // Without a bound item the box stays hidden and nothing is written.
            if (pcp == null)
            {
                return;
            }
            switch (tb.Name)
            {
                case "simpleNameTextBox":
                case "detailNameTextBox":
                    // An invalid name reopens and refocuses the box, so the user must correct it
                    // before the edit can end.
                    if (!IsValidName(tb.Text))
                    {
                        tb.Visibility = Visibility.Visible;
                        tb.Focus();
                        return;
                    }
                    // The name is written to CurrentPicconParam, then to the bound item, then to
                    // every stored entry that shares the PicconID, so all copies of this entry
                    // carry the same name.
                    CurrentPicconParam.Name = tb.Text;
                    pcp.Name = tb.Text;
                    this.SetName_StoredPicconList(pcp.PicconID, pcp.Name);
                    break;
                case "simpleCommentTextBox":
                case "detailCommentTextBox":
                    CurrentPicconParam.Comment = tb.Text;
                    pcp.Comment = tb.Text;
                    this.SetComment_StoredPicconList(pcp.PicconID, pcp.Comment);
                    break;
            }
        }

        /// <summary>
        /// ToList gathers all matching entries first and then assigns the name to each one. The
        /// bound item may be among them. With no match, nothing changes.
        /// </summary>
        private void SetName_StoredPicconList(int picconID, string name)
        {
            var vm = App.AppMainWindow.DataContext as PCUViewModel;
            var list = vm.Properties.PictureControlList.Where(p => p.PicconID == picconID).ToList();
            foreach (var pcp in list)
            {
                pcp.Name = name;
            }
        }
        /// <summary>
        /// Works like SetName_StoredPicconList but assigns Comment to every entry with the given
        /// PicconID.
        /// </summary>
        private void SetComment_StoredPicconList(int picconID, string comment)
        {
            var vm = App.AppMainWindow.DataContext as PCUViewModel;
            var list = vm.Properties.PictureControlList.Where(p => p.PicconID == picconID).ToList();
            foreach (var pcp in list)
            {
                pcp.Comment = comment;
            }
        }

        /// <summary>
        /// Opens the name box of whichever layout, SimpleGrid or Detailed, is visible. IsVisible
        /// also requires the ancestors to be visible. Unlike the label click handler, it does not
        /// check whether another box is already open. If both layouts were visible, both boxes
        /// would open and the second Focus call would keep focus.
        /// </summary>
        public void doNameChange()
        {
            var pcp = this.DataContext as PictureControlParameters;
            if (SimpleGrid.IsVisible)
            {
                simpleNameTextBox.Visibility = Visibility.Visible;
                simpleNameTextBox.Text = pcp.Name;
                simpleNameTextBox.Focus();
                simpleNameTextBox.SelectAll();
            }
            if (Detailed.IsVisible)
            {
                detailNameTextBox.Visibility = Visibility.Visible;
                detailNameTextBox.Text = pcp.Name;
                detailNameTextBox.Focus();
                detailNameTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Mirrors doNameChange for the comment boxes, filling them from the bound item's Comment.
        /// </summary>
        public void doCommentChange()
        {
            var pcp = this.DataContext as PictureControlParameters;
            if (SimpleGrid.IsVisible)
            {
                simpleCommentTextBox.Visibility = Visibility.Visible;
                simpleCommentTextBox.Text = pcp.Comment;
                simpleCommentTextBox.Focus();
                simpleCommentTextBox.SelectAll();
            }
            if (Detailed.IsVisible)
            {
                detailCommentTextBox.Visibility = Visibility.Visible;
                detailCommentTextBox.Text = pcp.Comment;
                detailCommentTextBox.Focus();
                detailCommentTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Stores this panel on the item's ViewPanel so that code holding the item can reach its
        /// panel. A later Loaded event on another panel bound to the same item overwrites it, so
        /// ViewPanel refers to the most recently loaded one.
        /// </summary>
        private void picconItemPanel_Loaded(object sender, RoutedEventArgs e)
        {
            var pcp = this.DataContext as PictureControlParameters; 
            pcp.ViewPanel = this;
        }
    }
}
