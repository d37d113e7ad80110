/*
 * Times the span from construction to Dispose, so a using block around code reports its duration:
 * Dispose stops the Stopwatch and shows elapsed milliseconds in a MessageBox.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PluginSdk.Diagnostics
{
    /// <summary>
    /// Замеряет время жизни и выводит в MessageBox
    /// </summary>
    public class StopwatchHolder : IDisposable
    {
        private readonly Stopwatch _sw = new Stopwatch();
        public StopwatchHolder()
        {
            _sw.Start();
        }

        public void Dispose()
        {
            _sw.Stop();
            System.Windows.Forms.MessageBox.Show(_sw.ElapsedMilliseconds + " ms.");
        }
    }
}
