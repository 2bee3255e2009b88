/*
 * Parses comma-separated text into rows of string cells in a single pass, where the quoted flag
 * decides whether commas, line breaks and quotes are data or structure. ReadCSVCache only chooses
 * which file to parse and prefers a copy in the persistent data folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Base
{
    public static class CSVHelper
    {
        /// <summary>
        /// Reads the copy under persistentDataPath/Script/ when there is one, else the shipped one
        /// under Utility.AppDataScriptUrl.
        /// </summary>
        public static List<List<string>> ReadCSVCache(string path)
        {
            string cachePath = Application.persistentDataPath + "/Script/" + path;
            // The same relative path is appended unchanged to both roots.
            return ReadCSVFile(File.Exists(cachePath) ? cachePath : Utility.AppDataScriptUrl + path);
        }

        /// <summary>
        /// Rows of cells. A quoted cell may hold commas, line breaks and doubled quotes; blank
        /// lines are skipped; CRLF and LF both end a row.
        /// </summary>
        public static List<List<string>> ReadCSVFile(string path)
        {
            string text = File.ReadAllText(path);
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        // Skips the second quote of a doubled pair, so the text "a""b" gives the
                        // cell a"b.
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    // A quote outside quotes switches quoting on even in mid-cell, so ab"c,d"e
                    // gives the one cell abc,de.
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\n')
                {
                    EndRow(rows, row, cell);
                    row = new List<string>();
                }
                else if (c != '\r')
                {
                    // A carriage return outside quotes is dropped, so CRLF acts like LF; inside
                    // quotes it is kept.
                    cell.Append(c);
                }
            }

            // Flushes the last row when the text does not end with a newline; a trailing newline
            // leaves an empty row that EndRow discards.
            EndRow(rows, row, cell);
            return rows;
        }

        private static void EndRow(List<List<string>> rows, List<string> row, StringBuilder cell)
        {
            row.Add(cell.ToString());
            cell.Clear();
            // A row holding one empty cell is a blank line and is dropped, but a line with only a
            // comma gives two empty cells and is kept. An empty file yields an empty list.
            if (row.Count > 1 || row[0].Length > 0)
            {
                rows.Add(row);
            }
        }
    }
}
