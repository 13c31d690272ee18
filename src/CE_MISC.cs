/*
 * Reads the key=value lines of one [section] of WPFExcelReport.ini, next to the program, into a
 * StringDictionary, whose lookups ignore the key's case.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace WPFExcelReport
{
    /// <summary>The program's settings, read by section from WPFExcelReport.ini beside it.</summary>
    public static class CE_MISC
    {
        public static StringDictionary GetLocalMISCInfo(string section)
        {
            StringDictionary settings = new StringDictionary();
            string current = null;
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WPFExcelReport.ini")))
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("["))
                {
                    // A line such as [ABINFON] makes ABINFON the current section; the match below
                    // is case-sensitive.
                    current = text.Trim('[', ']');
                }
                else if (current == section && equals > 0)
                {
                    // Only the first = splits, so A=b=c gives key A and value b=c; a repeated key
                    // keeps its last value.
                    settings[text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
                }
            }
            return settings;
        }
    }

    public class EnumBaseType
    {
        public enum UserAccessLevel
        {
            Dispatcher,
            Assistant,
            Manager
        }
    }
}
