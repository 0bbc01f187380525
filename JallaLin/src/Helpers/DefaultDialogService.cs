/*
 * Implements IDialogService with standard Windows dialogs. OpenFileDialog shows a single-selection
 * open dialog, filtered by a resource string, and on confirmation stores the chosen path in
 * FilePath, which the caller reads after a true result. ShowMessage shows a plain message box.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace JallaLin.Helpers
{
    internal class DefaultDialogService : IDialogService
    {

        // File path returned by Dialog
        public string FilePath { get; set; }

        // OpenFileDialog
        public bool OpenFileDialog()
        {
            // Uses WPF's OpenFileDialog
            OpenFileDialog openfiledialog = new OpenFileDialog
            {
                Filter = Properties.Resources.OpenFileDialogFilter,
                Multiselect = false
            };

            // Get the return value
            if (openfiledialog.ShowDialog() == true)
            {
                FilePath = openfiledialog.FileName;
                return true;
            }
            // ShowDialog returns a nullable bool, so both false and null land here, and FilePath
            // keeps its earlier value.
            return false;
        }

        public bool SaveFileDialog() => throw new NotImplementedException();

        // Shows the message box
        public void ShowMessage(string message) => MessageBox.Show(message);
    }
}
