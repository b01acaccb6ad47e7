/*
 * Lets a caller get or replace the Hart.Device an implementing object holds.
 */
using MainApp;

namespace MainApp.Forms
{
    interface IHartDevice
    {
        Hart.Device HartDevice { get; set; }
    }
}
