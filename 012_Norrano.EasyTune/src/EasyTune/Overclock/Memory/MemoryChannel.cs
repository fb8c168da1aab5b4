namespace Norrano.EasyTune.Overclock.Memory
{
    /// <summary>
    /// The memory channels whose timings the BIOS offers; the value is the group number the BIOS
    /// gives the timing items of the channel.
    /// </summary>
    public enum MemoryChannel
    {
        Channel_A = 0x31,
        Channel_B = 0x32,
        Channel_C = 0x33,
        Channel_D = 0x34
    }
}
