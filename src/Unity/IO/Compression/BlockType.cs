/*
 * Three internal block kinds coded 0 to 2, with Uncompressed as the default.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed,
        Static,
        Dynamic
    }
}
