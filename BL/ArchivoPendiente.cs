using System.IO;

namespace MileLio.Common.BL
{
    /// <summary>The content of a file attached to a document not saved yet, with the ticks that name it.</summary>
    public class ArchivoPendiente
    {
        public ArchivoPendiente(Stream stream, string ticks)
        {
            Stream = stream;
            Ticks = ticks;
        }

        public Stream Stream { get; }
        public string Ticks { get; }
    }
}
