using System.IO;

namespace SelfUI.Helpers
{
    /// <summary>
    /// Passes everything to the camera's stream but leaves it open when disposed, since the camera
    /// reuses its live-view stream for the next frame.
    /// </summary>
    public class WrapStream : Stream
    {
        private readonly Stream _inner;

        public WrapStream(Stream inner)
        {
            _inner = inner;
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => _inner.CanSeek;
        public override bool CanWrite => _inner.CanWrite;
        public override long Length => _inner.Length;

        public override long Position
        {
            get { return _inner.Position; }
            set { _inner.Position = value; }
        }

        public override void Flush()
        {
            _inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _inner.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _inner.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _inner.Write(buffer, offset, count);
        }

        // Disposing the wrapper leaves the inner stream open.
        protected override void Dispose(bool disposing)
        {
        }
    }
}
