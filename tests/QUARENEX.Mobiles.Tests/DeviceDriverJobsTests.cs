/*
 * Drives the device program as the delivery driver. Replies are counted from the start reply at
 * index 0, so AsDriver's sign-in and menu commands take indexes 1 to 7 and each test's own
 * commands answer from index 8 on.
 */
using Xunit;
using static QUARENEX.Mobiles.Tests.DeviceRunner;

namespace QUARENEX.Mobiles.Tests;

/// <summary>The delivery driver's jobs on the device, each on a server of its own, since each changes the trip.</summary>
public class DeviceDriverJobsTests
{
    /// <summary>The driver signs in and opens the trip from the user menu (replies 1 to 7), then the commands follow.</summary>
    static Task<string[]> AsDriver(params string[] commands) => OnAServerOfTheirOwn(new[]
    {
        "tap btnUserMenu", "item lstUserMenu 0", "type etTxtEmail driver@example.com", "type etPassword driver123", "tap btnLogin",
        "tap btnUserMenu", "item lstUserMenu 1",
    }.Concat(commands).ToArray());

    /// <summary>
    /// Replies 8 to 21 follow the commands in order: the list before Start, the detail after
    /// Navigate at 12, the list under Loaded at 17, under All at 19 and after Stop at 21.
    /// </summary>
    [Fact]
    public async Task TheStartedTripFiltersItsDeliveriesAndShowsTheStatusOfOneNavigatedToAndDelivered()
    {
        var replies = await AsDriver(
            "screen", "tap btnStart", "item lstDeliveries 1", "tap btnNavigate", "screen", "item lstBoxes 0", "tap btnDelivered", "back",
            "tap btnFilterLoaded", "screen", "tap btnFilterAll", "screen", "tap btnStop", "screen");

        Assert.Contains("started DeliveryManOrdersActivity", replies[7]);
        Assert.Contains("txtTrip TextView \"Trip #301 Loaded: 3 total, 3 in transit\"", replies[8]);
        Assert.Contains("txtOrderId TextView \"3. Order #2003 Rivka Stern\"", replies[8]);
        Assert.Contains("sent to another app: android.intent.action.VIEW google.navigation:q=40.7356,-73.9812", replies[11]);
        Assert.Contains("txtStatus TextView \"INPROGRESS\"", replies[12]);
        var loaded = replies[17];
        Assert.Contains("txtTrip TextView \"Trip #301 In progress: 3 total, 1 delivered, 2 in transit\"", loaded);
        Assert.Contains("[1] LinearLayout\n        txtOrderId TextView \"3. Order #2003 Rivka Stern\"", loaded);
        Assert.DoesNotContain("Sam Green", loaded);
        // Under All the delivered order is listed again; only the DELIVERED start of its time line
        // is checked, so the rest of that line may vary.
        Assert.Contains("txtOrderId TextView \"2. Order #2002 Sam Green\"\n        txtAddress TextView \"300 E 20th St, New York, NY 10003\"\n        txtTime TextView \"DELIVERED ", replies[19]);
        Assert.Contains("txtTrip TextView \"Trip #301 Done: 3 total, 1 delivered, 2 in transit\"", replies[21]);
        Assert.Contains("btnReturnToStore Button", replies[21]);
    }

    [Fact]
    public async Task EachBoxIsMarkedDeliveredBeforeTheDeliveryIs()
    {
        // Delivered with a box unmarked opens the dialog at reply 10. After OK only box index 1 is
        // marked, and reply 15, from the detail reopened after back, shows the check on the second
        // box alone.
        var replies = await AsDriver("tap btnStart", "item lstDeliveries 0", "tap btnDelivered", "dialog OK", "item lstBoxes 1", "back", "item lstDeliveries 0", "screen");

        Assert.Contains("dialog: Please mark each box delivered first. [OK]", replies[10]);
        Assert.Contains("[0] LinearLayout\n        txtBoxNumber TextView \"Box 1002-1\"\n      [1] LinearLayout\n        imgCheck ImageView\n        txtBoxNumber TextView \"Box 1002-2\"", replies[15]);
    }

    [Fact]
    public async Task APhotoTakenAtADeliveryIsUploadedAndRemoved()
    {
        var replies = await AsDriver(
            "item lstDeliveries 2", "tap btnTakePicture", "back", "item lstDeliveries 2", "screen", "item recPictures 0", "tap btnRemove", "back",
            "item lstDeliveries 2", "screen");

        // Reply 12 comes from the delivery reopened after back, so the picture outlives the screen
        // that took it; reply 17, after Remove and another reopen, has no picture row.
        Assert.Contains("recPictures RecyclerView\n      [0] LinearLayout\n        imgPicture ImageView\n    btnTakePicture", replies[12]);
        Assert.Contains("recPictures RecyclerView\n    btnTakePicture", replies[17]);
    }

    [Fact]
    public async Task GpsFixesReachTheTripAndTheDeliveryOfALaterDetailScreen()
    {
        // Row 1's detail is opened, left and opened again before the gps command, so the fix
        // arrives while the second screen is open.
        var replies = await AsDriver(
            "tap btnStart", "item lstDeliveries 1", "back", "item lstDeliveries 1", "gps 40.7357 -73.9899", "item lstBoxes 0", "tap btnDelivered", "back",
            "screen", "item lstDeliveries 1", "tap btnNavigate");

        Assert.Contains("txtLastPosition TextView \"Last position 40.7357,-73.9899\"", replies[16]);
        // Navigate on the same row targets the fix, not the 40.7356,-73.9812 that the first test
        // navigates to.
        Assert.Contains("google.navigation:q=40.7357,-73.9899", replies[18]);
    }
}
