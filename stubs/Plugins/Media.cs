// Stand-in for the Media plug-in package: the picker and camera calls the shared code makes. The
// platform half (stubs/Android) sets CrossMedia.Current.
using System;
using System.IO;
using System.Threading.Tasks;
using Media.Plugin.Abstractions;

namespace Media.Plugin.Abstractions
{
    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        private readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; private set; }

        public Stream GetStream()
        {
            return streamGetter();
        }
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Media.Plugin
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; }
    }
}
