/*
 * Product picker that keeps a combo box from staying empty and uses its last item as a command to
 * open a modal edit dialog, restoring the previous selection instead of keeping that item.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// ProductSelectPanel.xaml の相互作用ロジック
    /// </summary>

    public partial class ProductSelectPanel : UserControl
    {
        /// <summary>
        /// Stays -1 until a selection is recorded, so the last-item check is skipped the first time
        /// and that item can then be kept as a plain selection.
        /// </summary>
        int lastSelectedIndex = -1;

        public ProductSelectPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (productSelectComboBox.SelectedIndex == -1)
            {
                productSelectComboBox.SelectedIndex = 0;
            }
        }

        private void comboBox_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }

        private void comboBox_DropDownOpened(object sender, EventArgs e)
        {

        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lastSelectedIndex != -1 &&
                productSelectComboBox.SelectedIndex == productSelectComboBox.Items.Count - 1)
            {
                // Setting this re-enters SelectionChanged before the dialog opens, e.g. with 5
                // items and index 2 stored, picking 4 snaps back to 2.
                productSelectComboBox.SelectedIndex = lastSelectedIndex;
                UserProductEditDialog userProductDialog = new UserProductEditDialog()
                {
                    DataContext = this.DataContext
                };
                userProductDialog.ShowDialog();
                return;
            }
            // Index -1 means nothing is selected, so the first item is forced; this assignment
            // raises SelectionChanged again.
            if (productSelectComboBox.SelectedIndex == -1)
            {
                productSelectComboBox.SelectedIndex = 0;
            }
            lastSelectedIndex = productSelectComboBox.SelectedIndex;
        }
    }
}
