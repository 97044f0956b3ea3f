/*
 * Drives clsConsole one byte at a time through PassByte and keeps every array DataReady raises.
 * Each test feeds framed radar packets and checks which reports come out, with pitch speed in the
 * first field and hit speed in the second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScoreboardConsole;
using Xunit;

public class ClsConsoleTests
{
    private readonly clsConsole console = new clsConsole();
    private readonly List<string[]> reports = new List<string[]>();

    public ClsConsoleTests()
    {
        // xUnit builds a new instance for each test, so reports starts empty every time.
        console.DataReady += fields => reports.Add(fields);
    }

    private void Feed(params byte[] bytes)
    {
        foreach (byte b in bytes)
        {
            console.PassByte(b);
        }
    }

    // STX, status byte, filler, the speed in three ASCII characters, CR.
    private static byte[] Packet(byte status, string speed, int filler = 7)
    {
        var bytes = new List<byte> { 0x81, status };
        // The default filler of 7 gives a 13-byte packet with the CR at index 12.
        bytes.AddRange(Enumerable.Repeat((byte)'0', filler));
        bytes.AddRange(Encoding.ASCII.GetBytes(speed));
        bytes.Add(0x0D);
        return bytes.ToArray();
    }

    [Theory]
    [InlineData(0x00, " 87", "87", null)]
    [InlineData(0x10, " 95", null, "95")]
    public void PitchAndHitAreReportedInTheirOwnField(byte status, string speed, string pitch, string hit)
    {
        Feed(Packet(status, speed));
        // The leading space of the speed is not in the reported value.
        Assert.Equal(new[] { pitch, hit }, Assert.Single(reports));
    }

    [Fact]
    public void SameReadingTwiceIsReportedOnce()
    {
        Feed(Packet(0x10, " 95"));
        Feed(Packet(0x10, " 95"));
        Assert.Single(reports);
    }

    [Fact]
    public void CrBeforeAnyStxAndPartialPacketCutByStxAreDropped()
    {
        Feed(0x0D);
        // The STX of the next packet cuts this fragment off, so only the 87 pitch is reported.
        Feed(0x81, 0x10, (byte)'9');
        Feed(Packet(0x00, " 87"));
        Assert.Equal(new[] { "87", null }, Assert.Single(reports));
    }

    [Theory]
    [InlineData(5)]  // CR at index 10: too short to hold the speed
    [InlineData(12)] // 17 bytes held before the CR: overlong, the CR is dropped
    public void MalformedPacketRaisesNothingAndNextGoodOneIsRead(int filler)
    {
        Feed(Packet(0x00, " 87", filler));
        Assert.Empty(reports);
        // A good packet right after a bad one must still be read.
        Feed(Packet(0x00, " 87"));
        Assert.Equal(new[] { "87", null }, Assert.Single(reports));
    }
}
