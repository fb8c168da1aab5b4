namespace Norrano.MultiLanguage
{
    /// <summary>
    /// The sections of a language pack; each is an element of that name under the pack's root.
    /// </summary>
    public enum MessageType
    {
        Caption,
        EasyTune,
        MESSAGE
    }
}
