// Stand-in for the maker's NZlib: hands on to SharpZipLib (NZipLib's successor) for zlib deflate.
using System.IO;

namespace NZlib.Compression
{
    public class Deflater : ICSharpCode.SharpZipLib.Zip.Compression.Deflater
    {
        public Deflater(int iLevel) : base(iLevel) { }
    }
}

namespace NZlib.Streams
{
    public class DeflaterOutputStream : ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream
    {
        public DeflaterOutputStream(Stream baseStream, NZlib.Compression.Deflater deflater) : base(baseStream, deflater) { }
    }

    public class InflaterInputStream : ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream
    {
        public InflaterInputStream(Stream baseStream) : base(baseStream) { }
    }
}
