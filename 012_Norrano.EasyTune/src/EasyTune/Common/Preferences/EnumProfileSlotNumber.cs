/*
 * Profile slot numbers start at one; the last is the slot count.
 */
namespace Norrano.EasyTune.Common.Preferences
{
    public enum EnumProfileSlotNumber
    {
        None = 0,
        ProfileSlot01 = 1,
        ProfileSlot02 = 2
    }
}
