/*
 * Declares a class with only an empty parameterless constructor.
 */
namespace Hart.Serial
{
    public class ISerialDevice
    {
        public ISerialDevice()
        {
        }
    }
}
