/*
 * Shows modal warning and error message boxes. The static methods call MessageBox.Show on the
 * calling thread. The instance methods wrap the call in the window's Dispatcher.Invoke, which runs
 * it on that window's dispatcher thread and blocks the caller until the box closes, so they can be
 * used from background work. The static exception overload falls back to a resource text chosen by
 * exception type when the message is empty.
 */
using System;
using System.Windows;
using AlreLix.REST;
using JallaLin.Properties;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Used to report exceptions to the user.
    /// </summary>
    public class ExMessage : Window
    {
        public static void ShowStaticWarning(string message)
        {
            MessageBox.Show(message,
                            "Warning",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);

        }
        public static void ShowStaticError(string message)
        {
            MessageBox.Show(message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        public static void ShowStaticError(Exception ex)
        {
            string message;
            // The type tests run in order, so the first matching branch picks the fallback text.
            if (ex is AuthorizationException)
            {
                // The exception's own message wins when it is non-empty, and the resource text is
                // used only when it is null or empty.
                message = string.IsNullOrEmpty(ex.Message) ? Properties.Resources.AuthorizationException : ex.Message;
            }
            else if (ex is ConnectionException)
            {
                message = string.IsNullOrEmpty(ex.Message) ? Properties.Resources.ConnectionException : ex.Message;
            }
            else
            {
                message = string.IsNullOrEmpty(ex.Message) ? Properties.Resources.Exception : ex.Message;
            }
            MessageBox.Show(message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        /// <summary>
        /// Shows a warning box.
        /// </summary>
        /// <param name="message">Message that will be shown inside the warning box.</param>
        public void ShowWarning(string message)
        {
            // Dispatcher.Invoke waits for the box to close before this method returns.
            Dispatcher.Invoke(() => MessageBox.Show(message,
                                                "Warning",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
        }
        /// <summary>
        /// Shows an error box.
        /// </summary>
        /// <param name="message">Message that will be shown inside the error box.</param>
        public void ShowError(string message)
        {
            Dispatcher.Invoke(() =>
                              MessageBox.Show(message,
                              "Error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Error));
        }
        public void ShowError(Exception ex)
        {
            // The text is always the ConnectionProblem resource, whatever exception is passed in.
            string message = Properties.Resources.ConnectionProblem;
            Dispatcher.Invoke(() =>
                              MessageBox.Show(message,
                              "Error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Error));
        }
    }
}
