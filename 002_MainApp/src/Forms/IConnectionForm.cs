using System;

namespace MainApp.Forms
{
    /// <summary>
    /// A connection panel of the main window; MainWindow disposes it before it shows another one.
    /// </summary>
    public interface IConnectionForm : IDisposable
    {
    }
}
