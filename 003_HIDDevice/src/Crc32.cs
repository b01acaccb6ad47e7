namespace HIDDevice
{
    /// <summary>
    /// CRC-32 (IEEE 802.3): пароль доступа ПИ-002 и контроль записей архивов Lora.
    /// </summary>
    public static class Crc32
    {
        public static uint Get(byte[] data, int offset, int count)
            => System.IO.Hashing.Crc32.HashToUInt32(new System.ReadOnlySpan<byte>(data, offset, count));
    }
}
