namespace SyriRio.Elx.Enumerations
{
    /// <summary>
    /// The values start at 1, so default(UsbEncryptionLevel) is 0 and matches neither name.
    /// </summary>
    public enum UsbEncryptionLevel { Default = 1, Obfuscated = 2 }
}
