/*
 * Walks the user through a fixed sequence of guide steps in a small balloon window owned by the
 * main window. The indexer builds each step on demand from its index: it finds the target control
 * and the panel to highlight in the visual tree, and it loads the localized message. Any index
 * outside 0 to 3 yields null, which is how GoNext and UpdateWindow detect the last step. guideTier
 * starts at -1, so the first GoNext from Window_Loaded shows step 0. UpdateWindow fills in the
 * step and then calls UpdateWindowPosition, which places the balloon beside the target and makes
 * it visible again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PictureControlUtility2.View;
using PictureControlUtility2.View.CustomControl;


namespace PictureControlUtility2
{
    /// <summary>
    /// GuideBalloonWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class GuideBalloonWindow : Window
    {
       
  
        /// <summary>
        /// The one highlight frame currently inserted into a step's panel; it stays null until a
        /// step with a highlight area is shown.
        /// </summary>
        Border highlightBorder = null;

        class GuideItem
        {
            /// <summary>
            /// Which side of the target control the balloon is placed on; GetWindowPos turns it
            /// into coordinates.
            /// </summary>
            public enum PositionMode
{
  Left,Top,Right,Bottom
  
}

            public string message;
            public Control target;
            public Panel HighlightArea;
            public PositionMode position;
        }

        /// <summary>
        /// Each access creates a new GuideItem and repeats the visual-tree searches, so the result
        /// reflects the tree as it is at that moment.
        /// </summary>
        GuideItem this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0:
                        var tier0 = new GuideItem();
                        tier0.message = App.GetLang().GetLocalizedString("IDS_PCU_GUIDE_BALLOON_SELECT_PRODUCT");
                        tier0.target = PCUHelper.FindVisualChild<ProductSelectPanel>("productSelect");
                        tier0.HighlightArea = PCUHelper.FindVisualChild<Panel>(tier0.target);
                        tier0.position = GuideItem.PositionMode.Right;
                        return tier0;

                    case 1:
                        var tier1 = new GuideItem();
                        tier1.message = App.GetLang().GetLocalizedString("IDS_PCU_GUIDE_BALLOON_SELECT_PICCON");
                        tier1.target = PCUHelper.FindVisualChild<PicConItemContainer>("picconList");
                        tier1.HighlightArea = PCUHelper.FindVisualChild<Panel>(tier1.target);
                        tier1.position = GuideItem.PositionMode.Right;
                        return tier1;

                    case 2:
                        var tier2 = new GuideItem();
                        tier2.message = App.GetLang().GetLocalizedString("IDS_PCU_GUIDE_BALLOON_ADJUST");
                        tier2.target = PCUHelper.FindVisualChild<AdjustSlider>("quickAdjustSlider");
                        // Steps 2 and 3 search upward from the target with FindVisualParent and a
                        // name, whereas steps 0 and 1 search inside the target with
                        // FindVisualChild.
                        tier2.HighlightArea = PCUHelper.FindVisualParent<Panel>(tier2.target,"Adjust_FloatGrid");
                        tier2.position = GuideItem.PositionMode.Left;
                        return tier2;

                    case 3:
                        var tier3 = new GuideItem();
                        tier3.message = App.GetLang().GetLocalizedString("IDS_PCU_GUIDE_BALLOON_USE_CAMERA");
                        tier3.target = PCUHelper.FindVisualChild<Button>("sharingCameraButton");
                        tier3.HighlightArea = PCUHelper.FindVisualParent<Panel>(tier3.target, "FloatGrid");
                        tier3.position = GuideItem.PositionMode.Top;
                        return tier3;
                }

                // Any other index, including -1, gives null.
                return null;





            }
        }

        /// <summary>
        /// -1 means no step has been shown yet; UpdateWindowPosition does nothing while the value
        /// is negative.
        /// </summary>
        int guideTier = -1;

        public GuideBalloonWindow()
        {
            InitializeComponent();

            PCUViewModel vm = App.AppMainWindow.DataContext as PCUViewModel;

            vm.Properties.IsShareVisible = true;

            this.Owner = App.AppMainWindow;



        }



        private void PrevButton_Clicked(object sender,RoutedEventArgs e)
        {
            GoPrev();

        }

        private void NextButton_Clicked(object sender, RoutedEventArgs e)
        {
            GoNext();
        }



        private void CancelButton_Clicked(object sender, RoutedEventArgs e)
        {
            EndGuide();
        }

        public void EndGuide()
        {

            // The frame exists only if some shown step had a highlight area.
            if (highlightBorder != null)
            {
                Panel parent = highlightBorder.Parent as Panel;
                parent.Children.Remove(highlightBorder);
            }



            PCUViewModel vm = App.AppMainWindow.DataContext as PCUViewModel;
            vm.Properties.IsGuideMode = false;




            this.Close();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GoNext();
        }


        void GoNext()
        {
            // The index is advanced and then restored if no step exists there, so Next on step 3
            // leaves the guide on step 3 without redrawing.
            guideTier++;

            if (this[guideTier] == null)
            {
                guideTier--;
                return;
            }

            UpdateWindow();
        }

        void GoPrev()
        {
            // Back on step 0 drops the index to -1, which is clamped back to 0, and the method
            // returns without redrawing.
            guideTier--;

            if (guideTier < 0)
            {
                guideTier = 0;
                return;
            }

            UpdateWindow();
        }


        void UpdateWindow()
        {

            //ガイドメッセージをいったん非表示
            int localGuideTier = guideTier;
            // The balloon is hidden while it is updated, and UpdateWindowPosition shows it again
            // after moving it, so the new text is not seen at the old position.
            this.Visibility = System.Windows.Visibility.Collapsed;

            var guideItem = this[localGuideTier]; 


            textBlock.Text = guideItem.message;

            var highlightArea = guideItem.HighlightArea;

            if (highlightArea != null)
            {

                // Only one frame exists at a time: the previous frame is taken out of its panel
                // before a new one is made. A step without a highlight area leaves the old frame
                // where it is.
                if (highlightBorder != null)
                {
                    Panel parent = highlightBorder.Parent as Panel;
                    parent.Children.Remove(highlightBorder);
                }

                highlightBorder = new Border();
                highlightBorder.BorderThickness = new Thickness(3d);
                highlightBorder.BorderBrush= new SolidColorBrush(Color.FromArgb(255,255,255,204));

                // Added as the panel's last child, so with equal z-order it is drawn over the
                // panel's other children.
                highlightArea.Children.Add(highlightBorder);

            }


            BackButton.IsEnabled = true;
            NextButton.IsEnabled = true;
            // Back is disabled on step 0; on any other step, Next is disabled when the following
            // index has no step. For example, on step 3, this[4] is null.
            if (localGuideTier == 0)
                BackButton.IsEnabled = false;
            else
            if(this[localGuideTier + 1] == null)
                NextButton.IsEnabled = false;


            UpdateWindowPosition();
            
        }

        /// <summary>
        /// Returns the balloon's top-left corner in device-independent units. The target's screen
        /// origin is in pixels, so it is divided by the DPI scale of the target's presentation
        /// source. For example, at 150% scaling, a target at pixel (600, 300) gives (400, 200).
        /// Right with a target width of 120 then gives (520, 200), and Left with a balloon width of
        /// 250 gives (150, 200).
        /// </summary>
        Point GetWindowPos(Control target, GuideItem.PositionMode position)
        {
            var source = PresentationSource.FromVisual(target);
            var dpiScaleX = source.CompositionTarget.TransformToDevice.M11;
            var dpiScaleY = source.CompositionTarget.TransformToDevice.M22;


            var pos = target.PointToScreen(new Point(0, 0));
            // 原点を求める
            pos.X /= dpiScaleX;
            pos.Y /= dpiScaleY;

            //位置を求める Top,Left,Right,Bottom
            switch (position)
            {
                case GuideItem.PositionMode.Top:
                    return new Point(pos.X, pos.Y - this.ActualHeight);

                case GuideItem.PositionMode.Right:
                    return new Point(pos.X + target.ActualWidth, pos.Y);

                case GuideItem.PositionMode.Bottom:
                    return new Point(pos.X, pos.Y + target.ActualHeight);

                case GuideItem.PositionMode.Left:
                    return new Point(pos.X - this.ActualWidth, pos.Y);

            }

            // Reached only for a value that is none of the four enum members.
            return pos;



        }

        // ドラッグで移動する
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove works only while the left button is down, hence the button check.
                this.DragMove();
            }
        }

        private void textBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // New message text can resize the balloon, and the Top and Left placements depend on
            // this window's ActualHeight and ActualWidth, so the position is recomputed.
            UpdateWindowPosition();
        }

        void UpdateWindowPosition()
        {
            //ガイド中でないなら何もしない
            if (guideTier < 0)
                return;

            //ウインドウの位置を調整する

            var guideItem = this[guideTier];

            // The target is looked up again through the indexer on each call, so the position
            // follows the control's current place on screen.
            var pos = GetWindowPos(guideItem.target, guideItem.position);

            this.Left = pos.X;
            this.Top = pos.Y;


            this.Visibility = System.Windows.Visibility.Visible;
        }
    }

}
