/*
 * Extension methods that write single bytes or whole arrays at the stream's current position.
 */
using System.IO;

public static class MemoryStreamExtensions 
{
    public static void Append(this MemoryStream stream, byte value)
    {
        stream.Append(new byte[] { value });
    }
    public static void Append(this MemoryStream stream, byte[] values)
    {
        stream.Write(values, 0, values.Length);
    }
}
