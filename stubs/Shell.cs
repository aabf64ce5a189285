// Stand-in for the Windows shell automation objects (SHDocVw, Shell32) that DropTask.cs uses;
// only the members it calls. The open Explorer windows are read from the file named by the
// environment variable SHELL_WINDOWS, one window a line, tab-separated: window handle,
// folder path, then the paths of the items selected in it. No file: no windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SHDocVw
{
    public interface IWebBrowser2
    {
        string FullName { get; }
        object Document { get; }
    }

    public interface InternetExplorer : IWebBrowser2
    {
        long HWND { get; }
        string LocationURL { get; }
    }

    public class ShellWindows : IEnumerable
    {
        private readonly List<InternetExplorer> windows = new List<InternetExplorer>();

        public ShellWindows()
        {
            string listPath = Environment.GetEnvironmentVariable("SHELL_WINDOWS");
            if (string.IsNullOrEmpty(listPath) || !File.Exists(listPath))
                return;
            foreach (string line in File.ReadAllLines(listPath))
            {
                string[] fields = line.Split('\t');
                if (fields.Length >= 2)
                    windows.Add(new ExplorerWindow(long.Parse(fields[0]), fields[1], fields.Skip(2).ToArray()));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }

        private class ExplorerWindow : InternetExplorer
        {
            private readonly string folder;
            private readonly Shell32.IShellFolderViewDual2 view;

            public ExplorerWindow(long handle, string folder, string[] selected)
            {
                HWND = handle;
                this.folder = folder;
                view = new Shell32.ShellFolderView(selected);
            }

            public long HWND { get; }
            public string FullName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");
            public string LocationURL => new Uri(Path.GetFullPath(folder)).AbsoluteUri;
            public object Document => view;
        }
    }
}

namespace Shell32
{
    public interface IShellFolderViewDual2
    {
        FolderItems SelectedItems();
    }

    public class FolderItem
    {
        public string Path { get; internal set; }
    }

    public class FolderItems : IEnumerable
    {
        private readonly List<FolderItem> items = new List<FolderItem>();

        internal FolderItems(IEnumerable<string> paths)
        {
            foreach (string path in paths)
                items.Add(new FolderItem { Path = path });
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    internal class ShellFolderView : IShellFolderViewDual2
    {
        private readonly string[] selected;

        public ShellFolderView(string[] selected)
        {
            this.selected = selected;
        }

        public FolderItems SelectedItems()
        {
            return new FolderItems(selected);
        }
    }
}
