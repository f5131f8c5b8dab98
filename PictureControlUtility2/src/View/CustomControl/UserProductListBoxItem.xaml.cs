/*
 * Code-behind for a list box item user control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View.CustomControl
{
    /// <summary>
    /// UserProductListBoxItem.xaml の相互作用ロジック
    /// </summary>
    public partial class UserProductListBoxItem : UserControl
    {
        public UserProductListBoxItem()
        {
            InitializeComponent();
        }
    }
}
