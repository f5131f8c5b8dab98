using System;
using System.Windows;
using System.Windows.Input;

namespace PictureControlUtility2
{
    /// <summary>
    /// The cursors of the tone curve's black-point and white-point pickers on the preview, read
    /// once from the program's resources.
    /// </summary>
    internal static class CustomCursor
    {
        private static Cursor blackPoint, whitePoint;

        public static Cursor BlackPointCursor()
        {
            return blackPoint ?? (blackPoint = Load("BlackPoint.cur"));
        }

        public static Cursor WhitePointCursor()
        {
            return whitePoint ?? (whitePoint = Load("WhitePoint.cur"));
        }

        private static Cursor Load(string name)
        {
            var uri = new Uri("pack://application:,,,/GraphicParts/Cursors/" + name);
            return new Cursor(Application.GetResourceStream(uri).Stream);
        }
    }
}
