namespace evreNia.LCD.CSharp.LCD4.Core
{
    /// <summary>
    /// Upload result codes; the numbers are those LCD5ACore returns for the same outcomes.
    /// </summary>
    public enum LCD4AUploadMsg
    {
        Success = 0,
        FirmwareNotFound = 1,
        NotEnoughtMemory = 3,
        DataIndexError = 4,
        DataIOError = 5,
        DataWriteError = 7,
        IndexError = 8,
        TooBigTotalSize = 10,
        UploadTimeOutOrError = 11,
        APIError = 12
    }
}
