using System.Windows;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Provides functionality to display popup dialogs.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Gets or sets the path of a file to open.
        /// </summary>
        string FilePath { get; set; }
        /// <summary>
        /// Opens a file open dialog.
        /// </summary>
        bool OpenFileDialog();
        /// <summary>
        /// Opens a file save dialog.
        /// </summary>
        bool SaveFileDialog();
        /// <summary>
        /// Shows a message dialog.
        /// </summary>
        void ShowMessage(string message);
    }
}
