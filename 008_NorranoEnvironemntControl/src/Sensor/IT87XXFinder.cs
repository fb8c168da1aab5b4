using System;
using Norrano.NativeAPI;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Finds the ITE chips through the Super I/O configuration ports: the first chip answers at
    /// 0x2E/0x2F, the second (secondary) chip at 0x4E/0x4F. The chip ID is in registers 0x20-0x21,
    /// the version in 0x22; logical device 0x04 (environment controller) holds its base address in
    /// 0x60-0x61, logical device 0x07 (GPIO) in 0x62-0x63, and logical device 0x0F (shared memory)
    /// the H2RAM address bits in 0xF0 and the flash interface control in 0xF1.
    /// </summary>
    internal class IT87XXFinder
    {
        #region Constants
        private const ushort FIRST_REGISTER_PORT = 0x2E;
        private const ushort SECOND_REGISTER_PORT = 0x4E;

        private const byte CONFIGURATION_CONTROL_REGISTER = 0x02;
        private const byte DEVCIE_SELECT_REGISTER = 0x07;
        private const byte CHIP_ID_REGISTER = 0x20;
        private const byte CHIP_REVISION_REGISTER = 0x22;
        private const byte BASE_ADDRESS_REGISTER = 0x60;
        private const byte GPIO_ADDRESS_REGISTER = 0x62;
        private const byte H2RAM_ADDRESS_REGISTER = 0xF0;
        private const byte FSPI_CONTROL_REGISTER = 0xF1;

        private const byte ENVIRONMENT_CONTROLLER_LDN = 0x04;
        private const byte GPIO_LDN = 0x07;
        private const byte SHARED_MEMORY_LDN = 0x0F;

        /// <summary>
        /// Main control register of the controller; bits 0-2 put FAN_CTL1-3 in SmartGuardian mode.
        /// </summary>
        private const byte FAN_MAIN_CONTROL_REGISTER = 0x13;
        #endregion

        #region Public Methods
        /// <summary>
        /// Finds the first or the second chip and gives its driver; null when no supported chip
        /// with a working controller answers.
        /// </summary>
        public void Find(bool bFirst, out IT87XX pEnvironmentController)
        {
            Chip chip;
            ushort baseAddress, gpioAddress, h2ramAddressBits;
            byte version;

            pEnvironmentController = null;
            if (!Detect(bFirst ? FIRST_REGISTER_PORT : SECOND_REGISTER_PORT, out chip, out baseAddress, out gpioAddress, out h2ramAddressBits, out version))
            {
                return;
            }

            switch (chip)
            {
                case Chip.IT8620E:
                    pEnvironmentController = new IT8620(chip, baseAddress, gpioAddress, version);
                    break;
                case Chip.IT8728F:
                    pEnvironmentController = new IT8728(chip, baseAddress, gpioAddress, version);
                    break;
                case Chip.IT8790F:
                case Chip.IT8791E:
                    pEnvironmentController = new IT8790(chip, baseAddress, gpioAddress, version);
                    break;
            }

            // A controller that failed its own check has no sensors.
            if (pEnvironmentController != null && pEnvironmentController.VoltageCount == 0)
            {
                pEnvironmentController = null;
            }
        }

        /// <summary>
        /// Finds the H2RAM smart fan of the secondary chip; null when it has none.
        /// </summary>
        public void Find(out ITH2RamSmartFan pH2RamSmartFan)
        {
            Chip chip;
            ushort baseAddress, gpioAddress, h2ramAddressBits;
            byte version;

            pH2RamSmartFan = null;
            if (!Detect(SECOND_REGISTER_PORT, out chip, out baseAddress, out gpioAddress, out h2ramAddressBits, out version))
            {
                return;
            }

            if (chip != Chip.IT8790F && chip != Chip.IT8791E)
            {
                return;
            }

            try
            {
                ITH2RamSmartFan smartFan = new ITH2RamSmartFan(chip, baseAddress, gpioAddress, h2ramAddressBits, version);
                pH2RamSmartFan = smartFan.Supported ? smartFan : null;
            }
            catch (InvalidOperationException)
            {
                // The H2RAM window could not be mapped.
            }
        }

        /// <summary>
        /// Puts FAN_CTL1-3 of the secondary chip in SmartGuardian mode, or back in on/off mode.
        /// </summary>
        public void EnableSmartFanControl4Secondary(bool bEnable)
        {
            bool bResult;
            IT87XX secondary;

            Find(false, out secondary);
            if (secondary == null)
            {
                return;
            }

            byte value = secondary.ReadByte(FAN_MAIN_CONTROL_REGISTER, out bResult);
            value = (byte)(bEnable ? (value | 0x07) : (value & 0xF8));
            secondary.WriteByte(FAN_MAIN_CONTROL_REGISTER, value);
        }

        /// <summary>
        /// Sets the flash interface of the secondary chip: bit 0 enables it, bit 1 lets its
        /// firmware run the fans without the BIOS.
        /// </summary>
        public void EnableFSPI4Secondary(bool bEnable, bool bBiosIndependence)
        {
            EnterConfiguration(SECOND_REGISTER_PORT);
            WriteConfiguration(SECOND_REGISTER_PORT, DEVCIE_SELECT_REGISTER, SHARED_MEMORY_LDN);

            byte value = (byte)(ReadConfiguration(SECOND_REGISTER_PORT, FSPI_CONTROL_REGISTER) & 0xFC);
            value |= (byte)((bEnable ? 0x01 : 0) | (bBiosIndependence ? 0x02 : 0));
            WriteConfiguration(SECOND_REGISTER_PORT, FSPI_CONTROL_REGISTER, value);

            ExitConfiguration(SECOND_REGISTER_PORT);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the identity and addresses of the chip at a configuration port; false when no
        /// known chip answers or its controller has no base address.
        /// </summary>
        private bool Detect(ushort registerPort, out Chip chip, out ushort baseAddress, out ushort gpioAddress, out ushort h2ramAddressBits, out byte version)
        {
            EnterConfiguration(registerPort);

            ushort chipId = ReadConfigurationWord(registerPort, CHIP_ID_REGISTER);
            chip = Enum.IsDefined(typeof(Chip), chipId) ? (Chip)chipId : Chip.Unknown;
            version = (byte)(ReadConfiguration(registerPort, CHIP_REVISION_REGISTER) & 0x0F);

            WriteConfiguration(registerPort, DEVCIE_SELECT_REGISTER, ENVIRONMENT_CONTROLLER_LDN);
            baseAddress = ReadConfigurationWord(registerPort, BASE_ADDRESS_REGISTER);

            WriteConfiguration(registerPort, DEVCIE_SELECT_REGISTER, GPIO_LDN);
            gpioAddress = ReadConfigurationWord(registerPort, GPIO_ADDRESS_REGISTER);

            WriteConfiguration(registerPort, DEVCIE_SELECT_REGISTER, SHARED_MEMORY_LDN);
            h2ramAddressBits = ReadConfiguration(registerPort, H2RAM_ADDRESS_REGISTER);

            ExitConfiguration(registerPort);

            return chip != Chip.Unknown && baseAddress != 0;
        }

        /// <summary>
        /// Writes the ITE key 87h 01h 55h 55h (0x2E) or 87h 01h 55h AAh (0x4E).
        /// </summary>
        private void EnterConfiguration(ushort registerPort)
        {
            NativeYccMethods.gb_outp(registerPort, 0x87);
            NativeYccMethods.gb_outp(registerPort, 0x01);
            NativeYccMethods.gb_outp(registerPort, 0x55);
            NativeYccMethods.gb_outp(registerPort, (byte)(registerPort == FIRST_REGISTER_PORT ? 0x55 : 0xAA));
        }

        private void ExitConfiguration(ushort registerPort)
        {
            WriteConfiguration(registerPort, CONFIGURATION_CONTROL_REGISTER, 0x02);
        }

        private byte ReadConfiguration(ushort registerPort, byte register)
        {
            NativeYccMethods.gb_outp(registerPort, register);

            return NativeYccMethods.gb_inp((ushort)(registerPort + 1));
        }

        private ushort ReadConfigurationWord(ushort registerPort, byte register)
        {
            return (ushort)((ReadConfiguration(registerPort, register) << 8) | ReadConfiguration(registerPort, (byte)(register + 1)));
        }

        private void WriteConfiguration(ushort registerPort, byte register, byte value)
        {
            NativeYccMethods.gb_outp(registerPort, register);
            NativeYccMethods.gb_outp((ushort)(registerPort + 1), value);
        }
        #endregion
    }
}
