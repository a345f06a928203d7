// Part of the Android stand-in: the phone's camera, which sees the code the person holds before it (the device's scan command).
using System.Threading.Tasks;

namespace Android.Device
{
    public static class Camera
    {
        static TaskCompletionSource<string> held = Hold();

        static TaskCompletionSource<string> Hold() => new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal static void Show(string code) => held.TrySetResult(code);

        // An open scanner waits on the person, as an open dialog does.
        internal static bool Waiting { get; private set; }

        /// <summary>
        /// The code held before the camera, read once; waits until one is.
        /// </summary>
        public static async Task<string> ReadCodeAsync()
        {
            Waiting = true;
            var code = await held.Task;
            Waiting = false;
            held = Hold();
            return code;
        }
    }
}
