/*
 * Exposes the implementer's device as an untyped, settable object that callers must cast.
 */
using MainApp;

namespace MainApp.Forms.PI002Devices
{
    interface IHidDevice
    {
        object Device { get; set; }
    }
}
