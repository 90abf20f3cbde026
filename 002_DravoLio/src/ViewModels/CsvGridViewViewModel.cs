/*
 * Backs an editable grid of CSV data. LoadCsvfile parses a file into a DataTable with a
 * field-matching regex and exposes it as GridTableView. SaveCsvFile writes the table back by
 * formatting 30-row chunks on thread-pool tasks, then polling a shared dictionary under a lock
 * until every chunk is filled. Undo and redo swap whole-table copies between two stacks, and
 * AddHistroy records a copy before an edit. Copy, cut, delete and paste act on the assigned
 * RadGridView: copy and paste through its routed commands, and delete through a simulated Delete
 * keystroke.
 */
using FileHelpers;
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Helpers;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet;

namespace DravoLio.ViewModels
{
    public class CsvGridViewViewModel : ViewModelBase
    {
        private DataView _gridTableView;
        /// <summary>
        /// The grid that the clipboard and history commands act on. Each handler returns at once
        /// while this is null.
        /// </summary>
        private RadGridView _gridView;
        public DataView GridTableView
        {
            get
            {
                return _gridTableView;
            }
            set
            {
                if (_gridTableView != value)
                {
                    _gridTableView = value;
                    OnPropertyChanged("GridTableView");
                }
            }
        }
        public RadGridView GridView
        {
            get
            {
                return _gridView;
            }
            set
            {
                if (_gridView != value)
                {
                    _gridView = value;
                    OnPropertyChanged("GridView");
                }
            }
        }
        /// <summary>
        /// Injects a keyboard event into the system input stream. A flags value of 0 presses the
        /// key and 2 releases it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        private const byte VkDelete = 0x2E;

        public RelayCommand CopyCommand { get; set; }
        public RelayCommand CutCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand PasteCommand { get; set; }
        public RelayCommand RedoCommand { get; set; }
        public RelayCommand UndoCommand { get; set; }


        /// <summary>
        /// The number of table rows that each background task formats in SaveCsvFile.
        /// </summary>
        private int _perTaskRows = 30;

        /// <summary>
        /// Each entry is its own DataTable copy, so later edits to the grid do not change saved
        /// states.
        /// </summary>
        private Stack<DataView> UndoStack = new Stack<DataView>();
        private Stack<DataView> RedoStack = new Stack<DataView>();
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private object _locker = new object();
        public CsvGridViewViewModel()
        {
            CopyCommand = new RelayCommand(CopyHandler);
            CutCommand = new RelayCommand(CutHandler);
            DeleteCommand = new RelayCommand(DeleteHandler);
            PasteCommand = new RelayCommand(PasteHandler);
            RedoCommand = new RelayCommand(RedoHandler);
            UndoCommand = new RelayCommand(UndoHandler);
        }

        /// <summary>
        /// Must be called with a table loaded and before the edit it should undo. Pushing a new
        /// state discards everything in the redo stack.
        /// </summary>
        public void AddHistroy()
        {
            DataTable dt = GridTableView.ToTable();
            UndoStack.Push(dt.DefaultView);
            RedoStack.Clear();
        }

        public bool LoadCsvfile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                ThrowExceptionDialog("Csv文件加载失败! 文件未找到!");
                return false;
            }
            try
            {
                // Fresh stacks ensure that undo never returns to a table from a previously loaded
                // file.
                UndoStack = new Stack<DataView>();
                RedoStack = new Stack<DataView>();
                DataTable dt = Csv2dt(filePath);
                if (dt != null)
                {
                    _gridTableView = dt.DefaultView;
                    OnPropertyChanged("GridTableView");
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                ThrowExceptionDialog(ex.Message);
                return false;
            }
        }

        private DataTable Csv2dt(string filePath)
        {
            DataTable dt = new DataTable();
            // Each match is either a double-quoted field, with "" standing for a quote, or a run
            // of non-comma characters, starting at the line start or after a comma. For example,
            // a,"b,c",d gives a, "b,c" and d, and the quotes stay part of the value.
            string pattern = @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)"; // splited by comma , 
            Encoding encoding = EncodingHelper.GetType(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
            if (encoding.BodyName == "utf-8")
            {
                // With this BOM-less encoding and byte-order-mark detection turned off in the
                // reader, a leading mark can reach the first line as a character. It is removed by
                // the byte check below.
                encoding = new UTF8Encoding(false);
            }
            StreamReader reader = new StreamReader(filePath, encoding, false);
            int index = 0;
            int rowIndex = 0;
            reader.Peek();
            // Peek returns -1 at the end of the stream, which ends the loop.
            while (reader.Peek() > 0)
            {
                rowIndex++;
                string str = reader.ReadLine();             
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                if (bytes.Length >= 3 && bytes[0] == 239 && bytes[1] == 187 && bytes[2] == 191)       // UTF-8 tag
                {
                    str = new UTF8Encoding(false).GetString(bytes, 3, bytes.Length - 3);
                }
                // Empty header fields create no column. Names are trimmed of spaces, and quoted
                // names keep their quotes.
                if (rowIndex == 1)      // first row - insert column
                {
                    MatchCollection matches = Regex.Matches(str, pattern);
                    foreach (Match match in matches)
                    {
                        if (!string.IsNullOrEmpty(match.Value))
                        {
                            dt.Columns.Add(match.Value.Trim(' '));
                        }
                    }
                }
                else
                {
                    MatchCollection mc = Regex.Matches(str, @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)");
                    index = 0;
                    DataRow dr = dt.NewRow();
                    foreach (Match m in mc)
                    {
                        // Writes the fields by position; fields beyond the header columns are
                        // ignored.
                        if (index < dt.Columns.Count)
                        {
                            dr[index] = m.Value;
                        }
                        index++;
                    }
                    // Fields are placed by position. A row with fewer fields than columns leaves
                    // the rest as DBNull.
                    dt.Rows.Add(dr);            // insert rows
                }
            }
            reader.Close();
            return dt;
        }
        public bool SaveCsvFile(string filePath, char seperator = ',')
        {
            // Nothing has been loaded yet.
            if (_gridTableView == null)
                return false;

            DateTime t0 = DateTime.Now;
            DataTable dt = _gridTableView.ToTable();
            string titleColumn = "";
            int columnCount = dt.Columns.Count;
            int count = dt.Rows.Count;
            int taskCount;
            for (int j = 0; j < columnCount; j++)      //title row           
            {
                titleColumn += dt.Columns[j].ColumnName;
                if (j != columnCount - 1)
                {
                    titleColumn += seperator.ToString();
                }
            }
            titleColumn += "\r\n";

            // Rounds up. For example, 65 rows give 3 tasks, and 0 rows give 0 tasks.
            if (count % _perTaskRows == 0)
            {
                taskCount = count / _perTaskRows;
            }
            else
            {
                taskCount = count / _perTaskRows + 1;
            }
            // One slot per task, keyed 1..taskCount. An empty string marks an unfinished chunk. A
            // finished chunk is never empty, because every row ends with "\r\n".
            Dictionary<int, string> RowContent = new Dictionary<int, string>();
            for (int i = 1; i <= taskCount; i++)
            {
                RowContent.Add(i, "");
            }
            ReadRows(RowContent, dt, taskCount, seperator);
            bool threadCompleted;
            // Waits in 200 ms steps, under the same lock the tasks use, until no slot is empty.
            // With 0 tasks the loop exits after the first sleep.
            do
            {
                Thread.Sleep(200);
                threadCompleted = true;
                lock (_locker)
                {
                    foreach (var item in RowContent)
                    {
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            threadCompleted = false;
                            break;
                        }
                        threadCompleted = true;
                    }
                }
            } while (!threadCompleted);

            // Joining in key order keeps the table's row order, whatever order the tasks finish
            // in.
            string contents = titleColumn;
            for (int i = 1; i <= taskCount; i++)
            {
                contents += RowContent[i];
            }
            DateTime t1 = DateTime.Now;
            double time = t1.Subtract(t0).TotalMilliseconds;

            // Always true here, since the header line ends with "\r\n". A loaded table with no
            // rows still writes the header.
            if (!string.IsNullOrEmpty(contents))
            {
                // Values are written as stored. Quoted fields read by Csv2dt kept their quotes, so
                // they are written back quoted.
                File.WriteAllText(filePath, contents);
                return true;
            }
            return false;
        }

        private void ReadRows(Dictionary<int, string> RowContent, DataTable table, int taskCount, char seperator)
        {
            for (int i = 1; i <= taskCount; i++)
            {
                // A lambda that captured the for variable i would see its final value, so each
                // task gets its own copy. startRow and endRow are declared inside the body and are
                // fresh for each iteration too.
                int taskIndex = i;
                int startRow = (i - 1) * _perTaskRows;
                int endRow = i * _perTaskRows - 1;
                if (endRow > (table.Rows.Count - 1))
                {
                    // Clamps the last chunk. With 65 rows, task 3 covers rows 60 to 64, not 60 to
                    // 89.
                    endRow = table.Rows.Count - 1;
                }
                // The tasks are not awaited. The polling loop in SaveCsvFile is the only wait on
                // them.
                Task.Run(
                    () =>
                    {
                        string strRow = "";
                        for (int rowIndex = startRow; rowIndex <= endRow; rowIndex++)
                        {
                            var row = table.Rows[rowIndex];
                            for (int j = 0; j < table.Columns.Count; j++)
                            {
                                strRow += row[j].ToString();
                                if (j != table.Columns.Count - 1)
                                {
                                    strRow += seperator.ToString();
                                }
                            }
                            strRow += "\r\n";
                        }
                        // Dictionary is not safe for a write concurrent with the poller's reads,
                        // so both sides lock on _locker.
                        lock (_locker)
                        {
                            RowContent[taskIndex] = strRow;
                        }
                    }
                    );
            }
        }


        public void UndoHandler()
        {
            if (_gridView == null || UndoStack.Count == 0)
                return;
            // A copy of the current table goes to redo, and the previous state is assigned through
            // the property so the bound grid is notified.
            DataView dv = GridTableView.ToTable().DefaultView;
            RedoStack.Push(dv);
            GridTableView = UndoStack.Pop();
        }

        public void RedoHandler()
        {
            if (_gridView == null || RedoStack.Count == 0)
                return;
            // Mirrors UndoHandler: the current table is copied to undo and the newer state is
            // restored.
            DataView dv = GridTableView.ToTable().DefaultView;
            UndoStack.Push(dv);
            GridTableView = RedoStack.Pop();
        }
        public void CopyHandler()
        {
            if (_gridView == null)
                return;
            (RadGridViewCommands.Copy as RoutedUICommand).Execute(null, _gridView);
        }

        public void CutHandler()
        {
            if (_gridView == null)
                return;
            (RadGridViewCommands.Copy as RoutedUICommand).Execute(null, _gridView);
            // The simulated key goes to whichever control has focus, so the grid is cleared only
            // when it holds focus.
            keybd_event(VkDelete, 0, 0, 0);
            keybd_event(VkDelete, 0, 2, 0);
        }

        public void DeleteHandler()
        {
            if (_gridView == null)
                return;
            // Press and release of the Delete key, which is delivered to the focused control.
            keybd_event(VkDelete, 0, 0, 0);
            keybd_event(VkDelete, 0, 2, 0);
        }

        public void PasteHandler()
        {
            if (_gridView == null)
                return;
            (RadGridViewCommands.Paste as RoutedUICommand).Execute(null, _gridView);
        }
    }
}
