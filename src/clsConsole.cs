/*
 * Assembles framed packets from a serial byte stream fed one byte at a time and turns each packet
 * into a pitch or hit speed string. PassByte buffers bytes from a start byte up to an end byte,
 * ValidatePacket cuts the buffer at its last end byte, and ParsePacket reads the speed and raises
 * DataReady only when the fields change. The read state and write position persist between
 * PassByte calls, so bytes must be passed in stream order.
 */
using System;
using Microsoft.VisualBasic;

namespace ScoreboardConsole
{
    public class clsConsole
    {
        public delegate void DataReadyEventHandler(string[] Data_Fields);
        private byte[] myBytes;
        private ReadState rs = ReadState.Created;
        /// <summary>
        /// 255 means no start byte has been seen yet; an end byte arriving in that state is
        /// ignored.
        /// </summary>
        private int iNextBytePos = 255;
        private const byte STX = 129;
        private const byte ETX = 13;
        /// <summary>
        /// Default serial settings are held as enum values; the baud rate is taken from _Baud,
        /// giving 9600.
        /// </summary>
        public int SerialBaudRate = (int)SerialPortInfo._Baud;
        public event DataReadyEventHandler DataReady;
        private bool myInitialized;
        public bool Initialized
        {
            get
            {
                return myInitialized;
            }
            set
            {
                myInitialized = value;
            }
        }
        public enum ReadState
        {
            Created,
            StartFound,
            InPacket,
            EndReached
        }
        public enum SerialPortInfo
        {
            _Baud = 9600,
            _DataBits = 8,
            _Parity = 0,
            _StopBit = 1,
            _FlowCntrl = 0
        }
        public SerialPortInfo mySerialPortInfo;
        public string ConsoleDescription = "Stalker_PRO2_20231208";
        /// <summary>
        /// Index 0 holds the pitch speed and index 1 the hit speed, matching AvailableDataFields.
        /// </summary>
        public string[] Data_Fields = { "00", "00" };
        public string[] AvailableDataFields = { "PitchSpeed", "HitSpeed" };
        public clsConsole()
        {
            myBytes = new byte[33];
            if (Data_Fields.Length != AvailableDataFields.Length)
            {
                Interaction.MsgBox("Contoso Serial Data Error: Data Field Length does not equal available field length", MsgBoxStyle.Critical, "Length Mismatch");
            }
        }

        public void PassByte(byte bPass)
        {
            switch (bPass)
            {
                case STX:
                    rs = ReadState.StartFound;
                    // Each start byte discards any partial packet and opens a fresh 17-byte
                    // buffer, so a packet holds at most 16 bytes after the start byte.
                    myBytes = new byte[17];
                    myBytes[0] = bPass;
                    rs = ReadState.InPacket;
                    iNextBytePos = 1;
                    break;
                case ETX:
                    // Once 16 bytes follow the start byte, the position reaches 17, so a late end
                    // byte is dropped and the packet is never parsed.
                    if (iNextBytePos == 255 || iNextBytePos >= myBytes.Length)
                    {
                        return;
                    }
                    // The position is not advanced here; the state becomes EndReached, so further
                    // data bytes are ignored until the next start byte.
                    myBytes[iNextBytePos] = bPass;
                    rs = ReadState.EndReached;
                    ValidatePacket(myBytes);
                    break;
                default:
                    if (rs == ReadState.InPacket && iNextBytePos != 17)
                    {
                        myBytes[iNextBytePos] = bPass;
                        iNextBytePos += 1;
                    }
                    break;
            }
        }

        private void ValidatePacket(byte[] b)
        {
            // Unused slots after the end byte stay zero, so the last end byte is the one just
            // stored; with none found the index is -1 and nothing is parsed.
            int iEtxPosition = Array.FindLastIndex<byte>(b, ETXFound);
            byte[] buffer = new byte[iEtxPosition + 1];

            if (iEtxPosition > 1)
            {
                // Copy Data into appropriate array
                for (int i = 0; i <= iEtxPosition; i++)
                {
                    buffer[i] = b[i];
                }
                try
                {
                    ParsePacket(buffer);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private bool ETXFound(byte b)
        {
            return b == ETX;
        }

        private void ParsePacket(byte[] b)
        {
            if (b != null)
            {
                string[] sData = new string[Data_Fields.Length];
                // A buffer length of at least 12 means the end byte sits at index 11 or later, so
                // bytes 9 to 11 exist.
                if (b.Length >= 12 && b[0] == STX)
                {
                    // Bit 4 is the value-16 bit of the command byte; for example 0x10 selects hit
                    // and 0x00 selects pitch.
                    System.Collections.BitArray CommandBits = new System.Collections.BitArray(BitConverter.GetBytes(Convert.ToInt16(b[1])));
                    if (CommandBits[4]) // Hit
                    {
                        try
                        {
                            // Three bytes are read as characters and trimmed, so the bytes ' ',
                            // '8', '5' give "85".
                            sData[1] = (Strings.ChrW(b[9]).ToString() + Strings.ChrW(b[10]) + Strings.ChrW(b[11])).Trim();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    else // Pitch
                    {
                        try
                        {
                            sData[0] = (Strings.ChrW(b[9]).ToString() + Strings.ChrW(b[10]) + Strings.ChrW(b[11])).Trim();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    // Only the slot for this packet type is filled; the other slot stays null and
                    // is compared as an empty string.
                    bool bNewData = false;
                    for (int i = 0; i <= sData.Length - 1; i++)
                    {
                        if ((sData[i] ?? "") != (Data_Fields[i] ?? ""))
                        {
                            bNewData = true;
                            break;
                        }
                    }
                    if (bNewData)
                    {
                        // The new array replaces the old one, so the untouched slot is null in
                        // what DataReady receives.
                        Data_Fields = sData;
                        if (DataReady != null)
                        {
                            DataReady(Data_Fields);
                        }
                    }
                }
            }
        }
    }
}
