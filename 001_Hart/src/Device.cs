/*
 * The HART device the connection form creates and the device classes of the program derive from.
 * Dispose closes it (stops its queue); the port stays with the form.
 */
using System;
using Hart.SpecialCommands;

namespace Hart
{
    public class Device : SpecialDevice, IDisposable
    {
        public void Dispose()
        {
            Close();
        }
    }
}
