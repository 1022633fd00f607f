using System;
using System.IO;
using Xunit;

public class ResourceHelperTests : IDisposable
{
    private readonly string resources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

    private void WriteLanguage(string language, string text)
    {
        Directory.CreateDirectory(Path.Combine(resources, language));
        File.WriteAllText(Path.Combine(resources, language, ResourceHelper.GetResourcesDirectoryName() + ".xml"),
            "<localization><string id=\"greeting\">" + text + "</string></localization>");
    }

    public void Dispose()
    {
        Directory.Delete(resources, true);
    }

    [Fact]
    public void LoadsALanguageFileAndFallsBackOnlyWhenAsked()
    {
        WriteLanguage("xx-one", "Hello");
        WriteLanguage("xx-two", "Salut");

        ResourceHelper.LoadResourcesDirectory("xx-one");
        Assert.Equal("Hello", ResourceHelper.GetString("greeting"));
        Assert.Null(ResourceHelper.GetString("unknown"));

        ResourceHelper.LoadResourcesDirectory("xx-missing");
        Assert.Null(ResourceHelper.GetString("greeting"));

        ResourceHelper.LoadResourcesDirectory("xx-absent", "xx-two");
        Assert.Equal("Salut", ResourceHelper.GetString("greeting"));
    }
}
