using ValmeRio.KFileUploadPlus.WebControls;

internal sealed partial class ResourceHelper
{
    /// <summary>
    /// The text of an id in the loaded language file, or null for an unknown id.
    /// </summary>
    public static string GetString(string id)
    {
        return DSResourceManager.getString(id);
    }

    /// <summary>
    /// Loads the language's file of the resources directory; a missing file leaves no texts.
    /// </summary>
    public static void LoadResourcesDirectory(string language)
    {
        LoadResourcesDirectory(language, null);
    }

    /// <summary>
    /// Loads the language's file of the resources directory, or the fallback language's file
    /// when the language has none. The language loaded last is kept and not loaded again.
    /// </summary>
    public static void LoadResourcesDirectory(string language, string fallback)
    {
        if (language == CurrentLanguage)
            return;

        CurrentLanguage = language;
        if (!DSResourceManager.Reload(language, ResourcesDirectoryName) && fallback != null)
        {
            DSResourceManager.Reload(fallback, ResourcesDirectoryName);
            CurrentLanguage = fallback;
        }
    }

    public static string GetResourcesDirectoryName()
    {
        return ResourcesDirectoryName;
    }

    public static void SetResourcesDirectoryName(string name)
    {
        ResourcesDirectoryName = name;
    }
}
