// Stand-in for the Android host and the person holding the phone: starts the app and runs the commands read from standard input.
using System;
using Android.Device;
using PerpetualEngine.Storage;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Device
{
    class Program
    {
        static int Main(string[] args)
        {
            string server = null;
            string data = ".device-data";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length)
                    server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Device [--server URL] [--data DIR]   (commands on standard input)");
                    return 2;
                }
            }

            var phone = new Phone(data);
            if (server != null)
            {
                // The app's own Custom server setting, written where the app keeps it, as a tester would with adb.
                var settings = SimpleStorage.EditGroup("MobileStore");
                settings.Put("ServerUrl", ServerType.Custom);
                settings.Put("CustomServerUrl", server);
            }
            Console.WriteLine(phone.Start(typeof(LocalStorage).Assembly));

            string line;
            while (!phone.Ended && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                var output = phone.Run(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }
    }
}
