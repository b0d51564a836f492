namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Receives the parsing progress that ExternalAssayProcessor.UpdateParsingProgress forwards.
    /// </summary>
    /// <param name="val">The progress value the parser reports.</param>
    public delegate void SendProgressUpdate(int val);
}
