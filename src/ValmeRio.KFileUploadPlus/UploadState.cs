/// <summary>
/// Stages an upload passes through, kept in its Application state entry.
/// </summary>
internal enum UploadState
{
    Start = 0,
    Transfering = 1,
    SavingFile = 2,
    Completed = 3,
    Canceling = 4,
    Canceled = 5,
    InvalidLicense = 6
}
