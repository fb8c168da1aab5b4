namespace Norrano.SkinColor
{
    /// <summary>
    /// The accent colours of the user interface.
    /// </summary>
    public enum GuiAccentColors
    {
        Blue
    }
}
