/*
 * Restarts a DispatcherTimer's interval from zero by stopping then starting it, and ignores a null
 * timer.
 */
using System.Windows.Threading;

namespace JallaLin.Helpers.ExtensionMethods
{
    public static class ExtensionMethods
    {
        public static void Reset(this DispatcherTimer timer)
        {
            if (timer == null) return;
            
            timer.Stop();
            timer.Start();
        }
    }
}
