/*
 * Creates image windows as CImageWindow objects built from an index, managers and main form.
 */
namespace SyriRen.Werks
{
    public class WindowsFactory
    {
        /// <summary>
        /// Virtual, so a subclass can return another IImageWindow implementation.
        /// </summary>
        public virtual IImageWindow CreateWindow(sbyte s8WindowIndex, IWindowManager windowMgr, IMainForm mainForm, ICameraManager cameraMgr)
        {
            return new CImageWindow(s8WindowIndex, windowMgr, mainForm, cameraMgr);
        }
    }
}
