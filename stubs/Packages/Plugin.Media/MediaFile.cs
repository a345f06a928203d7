// Stand-in for the Plugin.Media package (not served): a picture file taken on the device.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _streamGetter();
    }
}
