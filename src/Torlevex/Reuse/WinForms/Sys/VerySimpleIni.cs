using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torlevex.Reuse.WinForms.Sys
{
    /// <summary>
    /// A delegate that contains two integer values not necessarily in any order.
    /// </summary>
    /// <param name="firstValue">The first integer value.</param>
    /// <param name="secondValue">The second integer value.</param>
    public delegate void IntPairAction(int firstValue, int secondValue);

    /// <summary>
    /// A settings file of name=value lines.
    /// </summary>
    public class VerySimpleIni
    {
        private string filePath;
        private Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Uses the file beside the executable when there is one, so that a portable copy keeps its
        /// settings with it; otherwise the file in the user's application data folder.
        /// </summary>
        /// <param name="create">Whether to create the application data folder when it is missing.</param>
        public VerySimpleIni(string fileName, string executablePath, string companyName, string productName, bool create)
        {
            filePath = Path.Combine(Path.GetDirectoryName(executablePath), fileName);
            if (!File.Exists(filePath))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), companyName, productName);
                if (create)
                {
                    Directory.CreateDirectory(folder);
                }
                filePath = Path.Combine(folder, fileName);
            }
        }

        public bool IsReady
        {
            get
            {
                return Directory.Exists(Path.GetDirectoryName(filePath));
            }
        }

        public bool Load()
        {
            string[] lines;

            try
            {
                lines = File.ReadAllLines(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            foreach (string line in lines)
            {
                int separator = line.IndexOf('=');
                if (separator >= 0)
                {
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            return true;
        }

        public string GetValue(string name)
        {
            string value;

            return values.TryGetValue(name, out value) ? value : null;
        }

        public void SetValue(string name, string value)
        {
            values[name] = value;
        }

        public void Save()
        {
            File.WriteAllLines(filePath, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}
