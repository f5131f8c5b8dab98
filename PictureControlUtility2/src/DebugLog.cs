
/*
 * Appends timestamped text to PCULog.log in the application's base directory, but only when that
 * file already exists, so creating the file turns logging on. Each call opens the file for
 * appending in UTF-8, writes, and closes it again.
 */
namespace PictureControlUtility2
{
    internal class DebugLog
    {
        const string logFileName = "PCULog.log";
        public static void Write(string format, params object[] p)
        {
            if (!CheckLogFile())
            {
                return;
            }

            using (System.IO.StreamWriter outputfile = new System.IO.StreamWriter(GetDebugLogPath(), true, System.Text.Encoding.UTF8))
            {
                // The stamp is prepended to the format string, so the arguments in p still fill
                // the caller's placeholders.
                string stampedFormat = GetDateTime() + format;
                outputfile.Write(stampedFormat, p);
            }
        }

        public static void WriteLine(string format, params object[] p)
        {
            if (!CheckLogFile())
            {
                return;
            }

            using (System.IO.StreamWriter outputfile = new System.IO.StreamWriter(GetDebugLogPath(), true, System.Text.Encoding.UTF8))
            {
                string stampedFormat = GetDateTime() + format;
                outputfile.WriteLine(stampedFormat, p);
            }
        }

        /// <summary>
        /// Writes a blank line without a timestamp.
        /// </summary>
        public static void WriteLine()
        {
            if (!CheckLogFile())
            {
                return;
            }

            using (System.IO.StreamWriter outputfile = new System.IO.StreamWriter(GetDebugLogPath(), true, System.Text.Encoding.UTF8))
            {
                outputfile.WriteLine();
            }
        }

        private static bool CheckLogFile()
        {
            if (!System.IO.File.Exists(GetDebugLogPath()))
            {
                return false;
            }
            return true;
        }

        private static string GetDateTime()
        {
            var dt = System.DateTime.Now;
            // "/" and ":" are replaced by the current culture's separators, "fffff" gives five
            // fractional-second digits, and the trailing space separates the stamp from the
            // message.
            return dt.ToString("yyyy/MM/dd HH:mm:ss.fffff ");
        }
        private static string GetDebugLogPath()
        {
            // Plain concatenation, which relies on BaseDirectory ending with a path separator.
            return System.AppDomain.CurrentDomain.BaseDirectory + DebugLog.logFileName;
        }

    }
}
