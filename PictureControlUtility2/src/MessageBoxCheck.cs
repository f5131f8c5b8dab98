using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace PictureControlUtility2
{
    /// <summary>
    /// The messages that offer "Do not show this message again". The text of each is the
    /// string IDS_PCU_MSGCHECK_ followed by the name in capitals.
    /// </summary>
    internal enum MessageBoxCheckType
    {
        ProcessMismatch,
        ImageEdited,
        ImageADLApplied,
        ImageHasSidecar,
        ChangeVersion,
        TooManyAnchorPoints,
        ApplyADL
    }

    /// <summary>
    /// Shows a checked message. When the user ticks "Do not show this message again", the answer
    /// is kept in the registry and returned from then on without asking, until ClearAll.
    /// </summary>
    internal static class MessageBoxCheck
    {
        private const string registryPath = @"Software\Bellerio\Picture Control Utility 2\MessageBoxCheck";

        /// <summary>
        /// Returns the MessageBoxResult as an int: Yes or No for ChangeVersion and ApplyADL (closing
        /// the window is No), OK for the others. args fill the {0}, {1} of the text.
        /// </summary>
        public static int Show(MessageBoxCheckType type, params object[] args)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                object kept = key == null ? null : key.GetValue(type.ToString());
                if (kept is int)
                {
                    return (int)kept;
                }
            }

            var lang = App.GetLang();
            bool question = type == MessageBoxCheckType.ChangeVersion || type == MessageBoxCheckType.ApplyADL;
            MessageBoxResult result = question ? MessageBoxResult.No : MessageBoxResult.OK;

            var window = new Window()
            {
                Title = lang.GetLocalizedString(question ? "IDS_PCU_CONFIRM" : "IDS_PCU_APP_NAME"),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock()
            {
                Text = string.Format(lang.GetLocalizedString("IDS_PCU_MSGCHECK_" + type.ToString().ToUpperInvariant()), args),
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 420
            });
            var check = new CheckBox() { Content = lang.GetLocalizedString("IDS_PCU_MSGCHECK_DONT_SHOW_AGAIN"), Margin = new Thickness(0, 12, 0, 12) };
            panel.Children.Add(check);
            var buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (MessageBoxResult answer in question ? new[] { MessageBoxResult.Yes, MessageBoxResult.No } : new[] { MessageBoxResult.OK })
            {
                var button = new Button() { Content = answer.ToString(), MinWidth = 80, Margin = new Thickness(4, 0, 0, 0), IsDefault = answer != MessageBoxResult.No, IsCancel = answer != MessageBoxResult.Yes };
                button.Click += (s, e) => { result = answer; window.Close(); };
                buttons.Children.Add(button);
            }
            panel.Children.Add(buttons);
            window.Content = panel;
            if (App.AppMainWindow != null && App.AppMainWindow.IsVisible)
            {
                window.Owner = App.AppMainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            window.ShowDialog();

            if (check.IsChecked == true)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath))
                {
                    key.SetValue(type.ToString(), (int)result, RegistryValueKind.DWord);
                }
            }
            return (int)result;
        }

        /// <summary>
        /// Every checked message is shown again.
        /// </summary>
        public static void ClearAll()
        {
            Registry.CurrentUser.DeleteSubKeyTree(registryPath, false);
        }
    }
}
