namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Temperature inputs of the IT87 chips, by their reading index; TMPIN1 (index 0) is the
    /// system thermistor.
    /// </summary>
    enum IT87TemperatureInput
    {
        /// <summary>
        /// TMPIN2, the thermal diode of the chipset
        /// </summary>
        eTD1Temperature = 1,
        /// <summary>
        /// TMPIN3, the thermal diode of the processor
        /// </summary>
        eTD2Temperature = 2,
    }
}
