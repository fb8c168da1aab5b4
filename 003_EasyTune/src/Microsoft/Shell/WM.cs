namespace Microsoft.Shell
{
    /// <summary>
    /// Window messages, as NativeMethods.MessageHandler receives them.
    /// </summary>
    internal enum WM
    {
    }
}
