/// <summary>
/// Edition of the licence; the licence file's third field is cast to this type.
/// </summary>
internal enum LicenseEdition
{
    disable = 0
}
