using System;
using System.IO.Ports;
using System.Linq;
using ScoreboardConsole;

// Does the scoreboard host's part: opens the radar gun's serial port with the console's own
// settings, hands each byte received to PassByte and prints what DataReady hands over.
if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- PORT");
    return;
}

var radar = new clsConsole();
Console.WriteLine(radar.ConsoleDescription);
radar.DataReady += fields =>
    Console.WriteLine(string.Join("  ", radar.AvailableDataFields.Select((name, i) => name + ": " + fields[i])));

using var port = new SerialPort(args[0], radar.SerialBaudRate, (Parity)clsConsole.SerialPortInfo._Parity,
    (int)clsConsole.SerialPortInfo._DataBits, (StopBits)clsConsole.SerialPortInfo._StopBit);
port.Handshake = (Handshake)clsConsole.SerialPortInfo._FlowCntrl;
port.DataReceived += (sender, e) =>
{
    while (port.BytesToRead > 0)
    {
        radar.PassByte((byte)port.ReadByte());
    }
};
port.Open();
radar.Initialized = true;
Console.ReadLine();
port.Close();
