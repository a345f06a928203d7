// Stand-in for the Plugin.Media package (not served): the device's camera takes a small grey picture and writes it to a file.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static IMedia Current { get; } = MediaImplementation.Current;
    }

    public class MediaImplementation : IMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();

        // An 8x8 grey baseline JPEG: quantization, frame, one-code DC and AC tables, scan, a single zero block.
        static readonly byte[] Picture = System.Convert.FromHexString(
            "FFD8FFDB004300" + new string('1', 128) +
            "FFC0000B080008000801011100" +
            "FFC40014000100000000000000000000000000000000" +
            "FFC40014100100000000000000000000000000000000" +
            "FFDA0008010100003F003FFFD9");

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var path = Path.Combine(Path.GetTempPath(), "camera", options.Directory ?? "", options.Name ?? "photo.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Picture);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}
