/*
 * Keeps two combo boxes, one for the monochrome filter effect and one for toning, on the items
 * that match the filter type and toning stored in the PCUViewModel data context. UpdateControl
 * does the matching. It runs each time the control's visibility changes and each time
 * SelectedPicconID, FilterType or ToningType changes. It takes the values to select from the view
 * model, not from those three properties, so the properties only trigger a refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View.CustomControl
{
    /*
     * モノクロ用の詳細調整コントロール   filter(色フィルター effect)、toning(トーニング)を合わせたコントロール
     */
    public partial class MonochromeControl : UserControl
    {
        /// <summary>
        /// All three properties default to -1, and each change calls UpdateControl on the instance.
        /// </summary>
        public static readonly DependencyProperty SelectedPicconIDProperty =
            DependencyProperty.Register(
                "SelectedPicconID",
                typeof(int),
                typeof(MonochromeControl),
                new PropertyMetadata(-1, OnSelectedPicconIDPropertyChanged)
            );

        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register(
                "FilterType",
                typeof(int),
                typeof(MonochromeControl),
                new PropertyMetadata(-1, OnFilterTypePropertyChanged)
            );

        public static readonly DependencyProperty ToningTypeProperty =
            DependencyProperty.Register(
                "ToningType",
                typeof(int),
                typeof(MonochromeControl),
                new PropertyMetadata(-1, OnToningTypePropertyChanged)
            );

        public MonochromeControl()
        {
            InitializeComponent();
            // Fires on both showing and hiding, so the selections match the view model each time
            // the control appears.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MonochromeControl_IsVisibleChanged);
        }

        private void MonochromeControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateControl();
        }

        private void Filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Toning_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void UpdateControl()
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            // Nothing is selected until the view model exists and both available lists hold items,
            // so an empty filter list also blocks the toning update and the other way round.
            if (vm == null || vm.Properties.PictureControlParameters.AvailableFilterList.Count == 0 || vm.Properties.PictureControlParameters.AvailableToningList.Count == 0)
            {
                return;
            }

            List<pcu.MANAGED_FILTER_ITEMINFO> availableFilterList = vm.Properties.PictureControlParameters.AvailableFilterList.ToList();
            List<pcu.MANAGED_TONING_ITEMINFO> availableToningList = vm.Properties.PictureControlParameters.AvailableToningList.ToList();

            // フィルター効果
            List<pcu.MANAGED_FILTER_ITEMINFO> filters = availableFilterList.Where(p => p.FilterType == vm.Properties.PictureControlParameters.FilterType).ToList();
            // If several items share the filter type, the first is chosen; if none matches, the
            // combo box keeps its current selection.
            if (filters.Count > 0)
            {
                combobox_Filter.SelectedItem = filters.First();
            }

            // トーニング
            List<pcu.MANAGED_TONING_ITEMINFO> tonings = availableToningList.Where(p => p.ToningType == vm.Properties.PictureControlParameters.Toning).ToList();
            // The same rule applies to toning, matched against the view model's Toning value.
            if (tonings.Count > 0)
            {
                combobox_Toning.SelectedItem = tonings.First();
            }
        }

        public int SelectedPicconID
        {
            get
            {
                return (int)this.GetValue(SelectedPicconIDProperty);
            }
            set
            {
                this.SetValue(SelectedPicconIDProperty, value);
            }
        }

        private static void OnSelectedPicconIDPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MonochromeControl target = obj as MonochromeControl;
            // Each callback assumes the sender is a MonochromeControl, which holds because each
            // property is registered on this type.
            target.UpdateControl();
        }

        public int FilterType
        {
            get { return (int)this.GetValue(FilterTypeProperty); }
            set { this.SetValue(FilterTypeProperty, value); }
        }

        private static void OnFilterTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MonochromeControl target = obj as MonochromeControl;
            target.UpdateControl();
        }


        public int ToningType
        {
            get { return (int)this.GetValue(ToningTypeProperty); }
            set { this.SetValue(ToningTypeProperty, value); }
        }

        private static void OnToningTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MonochromeControl target = obj as MonochromeControl;
            target.UpdateControl();
        }
    }
}
