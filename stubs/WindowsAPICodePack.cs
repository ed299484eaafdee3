// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Dialogs), which NuGet does
// not serve here. It holds only the members PLL_Setting calls and hands on to WPF's dialogs.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }
        public string ExtensionList { get; }
    }

    public class CommonOpenFileDialog
    {
        public string? Title { get; set; }
        public bool RestoreDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public List<CommonFileDialogFilter> Filters { get; } = new();
        public string FileName { get; private set; } = "";

        public CommonFileDialogResult ShowDialog()
        {
            bool? result;
            if (IsFolderPicker)
            {
                OpenFolderDialog dialog = new() { Title = Title };
                result = dialog.ShowDialog();
                FileName = dialog.FolderName;
            }
            else
            {
                // Unlike the Code Pack, which accepts extensions with or without a leading *. and
                // adds it, this stub passes each ExtensionList to WPF's Filter unchanged, so it
                // must already read like *.svo.
                OpenFileDialog dialog = new()
                {
                    Title = Title,
                    RestoreDirectory = RestoreDirectory,
                    Filter = string.Join("|", Filters.Select(f => $"{f.DisplayName} ({f.ExtensionList})|{f.ExtensionList}"))
                };
                result = dialog.ShowDialog();
                FileName = dialog.FileName;
            }
            return result switch
            {
                true => CommonFileDialogResult.Ok,
                false => CommonFileDialogResult.Cancel,
                null => CommonFileDialogResult.None
            };
        }
    }
}
