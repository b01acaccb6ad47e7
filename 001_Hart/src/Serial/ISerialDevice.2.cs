/*
 * Declares an empty class in Hart.Serial with no members.
 */
namespace Hart.Serial
{
    public class ISerialDevice
    {

    }
}
