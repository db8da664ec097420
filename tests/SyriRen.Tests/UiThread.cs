using System;
using System.Threading;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace SyriRen.Tests
{
    /// <summary>
    /// One UI thread for the whole test run, as the program has. Mono's WindowsFormsSynchronizationContext posts
    /// every completion (a BackgroundWorker's, say) to the thread that first created a control in the process, so
    /// that thread is made first, here, and stays with a message loop; dialogs whose work completes through it are
    /// shown on it.
    /// </summary>
    internal static class UiThread
    {
        private static Control s_control;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            using (ManualResetEventSlim ready = new ManualResetEventSlim())
            {
                Thread ui = new Thread(() =>
                {
                    s_control = new Control();
                    s_control.CreateControl();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true, Name = "UI" };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                ready.Wait();
            }
        }

        public static void Post(Action action)
        {
            s_control.BeginInvoke(action);
        }
    }
}
