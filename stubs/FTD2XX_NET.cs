// Stand-in for FTDI's D2XX managed driver (FTD2XX_NET.dll) and the FT245BM module behind it,
// neither of which exists on this machine. It keeps the module's state in memory and prints each
// change of it as one line on standard output. The environment variable FTDI_MODULES gives the
// number of attached modules (unset means 1). With a real module on Windows, FTDI's
// FTD2XX_NET.dll takes the place of this file.
using System;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_INVALID_BAUD_RATE
        }

        private bool isOpen;
        private byte bitMask;
        private byte bitMode;
        private byte pins;

        private static uint AttachedModules()
        {
            string count = Environment.GetEnvironmentVariable("FTDI_MODULES");
            return string.IsNullOrEmpty(count) ? 1 : Convert.ToUInt32(count);
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = AttachedModules();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByIndex(uint index)
        {
            if (index >= AttachedModules())
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            isOpen = true;
            Console.WriteLine("Module " + index + " opened");
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(uint baudRate)
        {
            if (!isOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            if (baudRate == 0 || baudRate > 3000000)
                return FT_STATUS.FT_INVALID_BAUD_RATE;
            Console.WriteLine("Baud rate: " + baudRate);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBitMode(byte mask, byte bitmode)
        {
            if (!isOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            bitMask = mask;
            bitMode = bitmode;
            Console.WriteLine("Bit mode: 0x" + bitMode.ToString("X2") + ", mask: 0x" + bitMask.ToString("X2"));
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            if (!isOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            numBytesWritten = (uint)numBytesToWrite;
            if (bitMode == 0x01 && numBytesToWrite > 0)
            {
                pins = (byte)((pins & ~bitMask) | (dataBuffer[numBytesToWrite - 1] & bitMask));
                Console.WriteLine("D0-D7: " + Convert.ToString(pins, 2).PadLeft(8, '0'));
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (!isOpen)
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            isOpen = false;
            Console.WriteLine("Module closed");
            return FT_STATUS.FT_OK;
        }
    }
}
