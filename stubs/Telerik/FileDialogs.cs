// Stands in here for Telerik UI for WPF (file dialogs: the explorer control and its commands); written for this code base, not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls.FileDialogs
{
    /// <summary>
    /// Lists the folders and files of CurrentDirectoryPath (files filtered by Filter/FilterIndex);
    /// double-clicking a folder opens it.
    /// </summary>
    public class ExplorerControl : ContentControl
    {
        /// <summary>
        /// Shows a folder's subfolders and then its files, each group sorted without regard to
        /// case, in a ListBox under a read-only path box. Changing CurrentDirectoryPath, Filter or
        /// FilterIndex reloads the list, and double-clicking a folder entry opens that folder. The
        /// Delete and Refresh commands act on whichever ExplorerControl is passed as their
        /// parameter. Telerik's explorer control also has a navigation tree, a breadcrumb and
        /// several view layouts, none of which this stub has.
        /// </summary>
        private readonly ListBox list = new ListBox { SelectionMode = SelectionMode.Extended };
        private readonly TextBox pathBox = new TextBox { IsReadOnly = true };

        public ExplorerControl()
        {
            var layout = new DockPanel();
            DockPanel.SetDock(pathBox, Dock.Top);
            layout.Children.Add(pathBox);
            layout.Children.Add(list);
            Content = layout;
            list.MouseDoubleClick += (s, e) =>
            {
                if (list.SelectedItem is Entry entry && entry.IsDirectory) CurrentDirectoryPath = entry.Path;
            };
            list.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, e);
        }

        private sealed class Entry
        {
            public string Path;
            public bool IsDirectory;
            public override string ToString() => (IsDirectory ? "[" : string.Empty) + System.IO.Path.GetFileName(Path) + (IsDirectory ? "]" : string.Empty);
        }

        public static readonly DependencyProperty CurrentDirectoryPathProperty = DependencyProperty.Register(
            "CurrentDirectoryPath", typeof(string), typeof(ExplorerControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ExplorerControl)d).Reload()));

        public string CurrentDirectoryPath
        {
            get { return (string)GetValue(CurrentDirectoryPathProperty); }
            set { SetValue(CurrentDirectoryPathProperty, value); }
        }

        private string filter;

        /// <summary>"Name|patterns|Name|patterns..." (patterns separated by ';').</summary>
        public string Filter
        {
            get { return filter; }
            set { filter = value; Reload(); }
        }

        public static readonly DependencyProperty FilterIndexProperty = DependencyProperty.Register(
            "FilterIndex", typeof(int), typeof(ExplorerControl), new PropertyMetadata(0, (d, e) => ((ExplorerControl)d).Reload()));

        /// <summary>Which name/patterns pair of Filter is applied (0 = first).</summary>
        public int FilterIndex
        {
            get { return (int)GetValue(FilterIndexProperty); }
            set { SetValue(FilterIndexProperty, value); }
        }

        public string SelectedFileName => (list.SelectedItem as Entry)?.Path;

        public IEnumerable<string> SelectedFileNames
        {
            get
            {
                var names = list.SelectedItems.OfType<Entry>().Select(e => e.Path).ToList();
                return names.Count == 0 ? null : names;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private string[] CurrentPatterns()
        {
            if (string.IsNullOrEmpty(filter)) return new[] { "*" };
            var tokens = filter.Split('|');
            var groups = new List<string[]>();
            for (int i = 1; i < tokens.Length; i++)
                if (tokens[i].Contains("*")) groups.Add(tokens[i].Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray());
            if (groups.Count == 0) return new[] { "*" };
            return groups[Math.Max(0, Math.Min(FilterIndex, groups.Count - 1))];
        }

        /// <summary>Reads the folder again.</summary>
        public void Reload()
        {
            pathBox.Text = CurrentDirectoryPath ?? string.Empty;
            list.Items.Clear();
            var path = CurrentDirectoryPath;
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;
            try
            {
                foreach (var dir in Directory.GetDirectories(path).OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
                    list.Items.Add(new Entry { Path = dir, IsDirectory = true });
                var files = CurrentPatterns().SelectMany(p => Directory.GetFiles(path, p == "*.*" ? "*" : p)).Distinct(StringComparer.OrdinalIgnoreCase);
                foreach (var file in files.OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
                    list.Items.Add(new Entry { Path = file });
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Moves the selected files and folders to the recycle bin.</summary>
        internal void DeleteSelected()
        {
            foreach (var entry in list.SelectedItems.OfType<Entry>().ToList())
            {
                if (entry.IsDirectory)
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(entry.Path,
                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                else
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(entry.Path,
                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
            Reload();
        }
    }

    /// <summary>Commands of the file dialogs; the parameter is the ExplorerControl.</summary>
    public static class FileDialogsCommands
    {
        public static ICommand Delete { get; } = new DelegateCommand(p => (p as ExplorerControl)?.DeleteSelected(), p => p is ExplorerControl);
        public static ICommand Refresh { get; } = new DelegateCommand(p => (p as ExplorerControl)?.Reload(), p => p is ExplorerControl);
    }
}
