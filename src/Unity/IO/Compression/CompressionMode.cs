/*
 * Two stream directions; Decompress is zero and so the default.
 */
namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress,
        Compress,
    }
}
