/*
 * Gives typed access to strings embedded in the assembly's resources. A ResourceManager is created
 * on first use and looks up each named string in the culture set through Culture, and MoveIcon and
 * ProgressBarContainer read their values through it.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;

internal sealed partial class ResourceStrings
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (ReferenceEquals(resourceMan, null))
            {
                resourceMan = new ResourceManager("ValmeRio.KFileUploadPlus.WebControls.ResourceStrings", typeof(ResourceStrings).Assembly);
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
        get { return resourceCulture; }
        set { resourceCulture = value; }
    }

    internal static string MoveIcon
    {
        // While Culture has not been set, resourceCulture is null, and ResourceManager then looks
        // the name up in the current UI culture.
        get { return ResourceManager.GetString("MoveIcon", resourceCulture); }
    }

    internal static string ProgressBarContainer
    {
        get { return ResourceManager.GetString("ProgressBarContainer", resourceCulture); }
    }
}
