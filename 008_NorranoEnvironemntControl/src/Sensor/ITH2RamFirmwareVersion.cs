namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Reads the version of the embedded controller's firmware from H2RAM: the main version at
    /// offset 0x0A00 and the sub version after it. Both are 0 when the firmware serves no H2RAM.
    /// </summary>
    internal class ITH2RamFirmwareVersion : ITH2RamBase
    {
        private const int EC_SPACE_OFFSET_BASE = 0x0A00;
        private const int MAX_EC_SPACE_BUFFER_SIZE = 2;

        /// <summary>
        /// Initializes a new instance of the ITH2RamFirmwareVersion class.
        /// </summary>
        /// <param name="chip">An value that indicates the type of embedded controller.</param>
        /// <param name="baseAddress">The index/data pair base address to IO controller.</param>
        /// <param name="gpioAddress">The GPIO base address to IO controller.</param>
        /// <param name="h2ramAddressBits">A value that indicates the Hi nibble of H2Ram base address.</param>
        /// <param name="version">A value that indicates the version number.</param>
        public ITH2RamFirmwareVersion(Chip chip, ushort baseAddress, ushort gpioAddress, ushort h2ramAddressBits, byte version)
        {
            if (!InitH2Ram(chip, baseAddress, gpioAddress, h2ramAddressBits, version, EC_SPACE_OFFSET_BASE))
            {
                return;
            }

            AccessShareMemory(MAX_EC_SPACE_BUFFER_SIZE, () =>
            {
                bool bOK;
                MainVersion = ReadByteEx(0, out bOK);
                SubVersion = ReadByteEx(1, out bOK);
            });
            Supported = true;
        }

        public int MainVersion { get; protected set; }

        public int SubVersion { get; protected set; }
    }
}
