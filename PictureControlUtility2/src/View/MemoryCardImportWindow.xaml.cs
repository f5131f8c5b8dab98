/*
 * Shows a dialog listing memory-card entries for the user to pick from. The constructor turns each
 * MemoryCardPicConInfo into an object array, and the other handlers read that array by index: 2 is
 * the path, 3 the valid flag, 4 the D2X mode flag and 5 the OPC flag. On load, rows whose valid
 * flag is false are disabled and one localized error is shown. Each selection change rebuilds
 * SelectedPath and the two combined flags, which callers read after OK or Cancel sets
 * DialogResult.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// MemoryCardImportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MemoryCardImportWindow : System.Windows.Window
    {
        /// <summary>
        /// Data for one candidate row; the constructor copies every property except no into the
        /// row.
        /// </summary>
        public class MemoryCardPicConInfo
        {
            public int no { get; set; }
            public string no2 { get; set; }
            public string name { get; set; }
            public string path {  get; set; }
            public bool isValid { get; set; }
            public bool isD2XMode {  get; set; }
            public bool isOPC {  get; set; }
        }

        public MemoryCardImportWindow(List<MemoryCardPicConInfo> picconList)
        {
            InitializeComponent();

            foreach (var picconInfo in picconList)
            {
                // The element order here sets the indexes read in ListBox_SelectionChanged and
                // Window_Loaded, so reordering it means changing those casts too.
                var item = new object[] { picconInfo.no2, picconInfo.name, picconInfo.path, picconInfo.isValid, picconInfo.isD2XMode, picconInfo.isOPC };
                listView.Items.Add(item);
            }
            this.Owner = App.AppMainWindow;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null && listBox.SelectedItems != null)
            {
                // Results are rebuilt on every change. OK starts disabled and is enabled here while
                // a row is selected, so SelectedPath holds a path whenever OK can be pressed.
                SelectedPath = new List<string>();
                IsD2XModePicconSelected = false;
                IsOPCSelected = false;
                OK_Button.IsEnabled = listBox.SelectedItems.Count > 0;
                foreach (object[] item in listBox.SelectedItems)
                {
                    SelectedPath.Add((string)item[2]);
                    // A flag ends up true if any selected row has it set; for example, selecting
                    // one D2X row and one non-D2X row gives true.
                    IsD2XModePicconSelected = IsD2XModePicconSelected || ((bool)item[4]);
                    IsOPCSelected = IsOPCSelected || ((bool)item[5]);
                }
            }
        }

        public bool IsD2XModePicconSelected { get; private set; }
        public bool IsOPCSelected { get; private set; }
        public List<string> SelectedPath { get; private set; }

        private void OK_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Forces a layout pass so the ListView has generated its item containers, letting
            // ContainerFromItem below return a ListViewItem for each row.
            listView.UpdateLayout();

            bool opcNG = false;
            foreach (var item in listView.Items)
            {
                if (!((bool)((object[])item)[3]))
                {
                    var conItem = (ListViewItem)listView.ItemContainerGenerator.ContainerFromItem(item);
                    conItem.IsEnabled = false;
                    opcNG = true;
                }
            }
            // The error is shown once, however many rows were disabled.
            if (opcNG)
            {
                var message = App.GetLang().GetLocalizedString("IDS_PCU_ERROR_OPC_NOTFOUND");
                var caption = (App.GetLang().GetLocalizedString("IDS_PCU_ERROR"));
                  System.Windows.MessageBox.Show(message, caption);
            }
        }
    }
}
