namespace Norrano.EasyTune.DataStructure
{
    /// <summary>
    /// Application ids of the memory items in the overclock data.
    /// </summary>
    public enum XmlOCDEnum : byte
    {
        MEMDIVIDER = 9,
        MEMCLKRATIO = 10
    }
}
