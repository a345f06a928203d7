using System.Diagnostics;

namespace QUARENEX.Mobiles.Tests;

/// <summary>
/// Runs the device program (stubs/Device) in its own process, as a fresh phone with an empty data folder, and
/// returns what it printed for the commands. A process of its own gives the app's singletons a fresh start.
/// </summary>
static class DeviceRunner
{
    static readonly string DeviceDll = FindDeviceDll();

    static string FindDeviceDll()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        var configuration = dir.Parent.Name;
        while (!File.Exists(Path.Combine(dir.FullName, "QUARENEX.Mobiles.sln")))
            dir = dir.Parent;
        return Path.Combine(dir.FullName, "stubs", "Device", "bin", configuration, "net10.0", "Device.dll");
    }

    /// <summary>A product row of the catalog grid, apart from the carousels' rows nested deeper.</summary>
    public const string GridRow = "\n        txtProductName TextView ";

    /// <summary>What the device printed for each command, the start first.</summary>
    public static string[] Replies(string output) => output.ReplaceLineEndings("\n").Split("\n> ");

    /// <summary>The customer signs in from the user menu (replies 1 to 5), then the commands follow.</summary>
    public static string[] AsCustomer(params string[] commands) => new[]
    {
        "tap btnUserMenu", "item lstUserMenu 0", "type etTxtEmail customer@example.com", "type etPassword customer123", "tap btnLogin",
    }.Concat(commands).ToArray();

    /// <summary>Tomorrow, or the day after when tomorrow is the seed's closed Saturday.</summary>
    public static DateTime FirstOpenDay => DateTime.Today.AddDays(DateTime.Today.AddDays(1).DayOfWeek == DayOfWeek.Saturday ? 2 : 1);

    /// <summary>
    /// Four commands, one a line, so four replies, on the delivery date screen: the time slot of the first open day and
    /// Save, then YES to the app's question for a day in the next week (on Friday and Saturday; on other days no dialog
    /// is open and it does nothing).
    /// </summary>
    public static string BookFirstOpenDay(int slot = 0) =>
        $"item recDeliverDate {(FirstOpenDay - DateTime.Today).Days}\nitem gridTimeSlot {slot}\ntap btnSave\ndialog YES";

    /// <summary>Two commands: Continue on the checkout's first step, then YES to the same question.</summary>
    public const string CheckoutContinue = "tap btn_continue\ndialog YES";

    /// <summary>Runs the commands against a ShopServer of their own, so what they change leaves the other tests' server as seeded.</summary>
    public static async Task<string[]> OnAServerOfTheirOwn(params string[] commands)
    {
        var shop = new ShopServerFixture();
        await shop.InitializeAsync();
        try
        {
            return Replies(Run(shop.Url, commands));
        }
        finally
        {
            await shop.DisposeAsync();
        }
    }

    public static string Run(string server, params string[] commands)
    {
        var data = Directory.CreateTempSubdirectory("device-").FullName;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in new[] { DeviceDll, "--server", server, "--data", data })
            start.ArgumentList.Add(arg);
        using var device = Process.Start(start);
        var output = device.StandardOutput.ReadToEndAsync();
        // The app logs its errors there; a pipe nobody reads would stall the device once full.
        var errors = device.StandardError.ReadToEndAsync();
        foreach (var command in commands.Append("quit"))
            device.StandardInput.WriteLine(command);
        device.StandardInput.Close();
        if (!device.WaitForExit(120_000))
        {
            device.Kill(true);
            throw new TimeoutException("the device did not end: " + output.Result + errors.Result);
        }
        Directory.Delete(data, true);
        return output.Result;
    }
}
