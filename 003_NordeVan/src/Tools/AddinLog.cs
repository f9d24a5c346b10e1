/*
 * Appends timestamped error and info lines to a log file in the session's setting folder, and only
 * while the session has logging enabled.
 */
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.IO;

namespace NordeVan.Tools
{
    public class AddinLog
    {
        public static AddinLog instance;
        private string filename;

        public AddinLog(string name = "NordeVan.log")
        {
            // The path is fixed here from Session.instance, so the session must exist first, and
            // later setting-path changes are not picked up.
            filename = Session.instance.SageSettingPath + "\\" + name;
        }

        public bool Enabled
        {
            get { return Session.instance.EnabledLog; }
        }

        public void LogError(string message)
        {
            writeLog("error", message);
        }
        public void LogInfo(string message)
        {
            writeLog("info", message);
        }

        private void writeLog(string level, string message)
        {
            if (!Enabled)
                return;

            var utc0 = DateTime.UtcNow;
            List<string> lines = new List<string>();
            // The time is UTC, formatted with the current culture's default pattern; each call
            // opens the file, appends one line and closes it.
            lines.Add($"{utc0} | {level} | {message}");
            File.AppendAllLines(filename, lines);
        }
    }
}
