/// <summary>
/// 标准 CRC-32（多项式 0xEDB88320），固件升级时与宠物端的校验一致
/// </summary>
public class Crc32
{
    readonly uint[] table = new uint[256];

    public Crc32()
    {
        for (uint i = 0; i < 256; i++)
        {
            uint c = i;
            for (int k = 0; k < 8; k++)
            {
                // Each entry is the byte's remainder after eight reflected shift-and-XOR steps;
                // for example, i = 0 stays 0.
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            table[i] = c;
        }
    }

    public uint ComputeChecksum(byte[] bytes)
    {
        uint crc = 0xFFFFFFFFu;
        foreach (byte b in bytes)
        {
            crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
        // Preset to all ones and inverted on return, so an empty array yields 0.
        return ~crc;
    }
}
