/*
 * Writes one XML language file per language under Resources next to the test binaries. The tests
 * check loading, a missing language and a fallback, and that concurrent readers never see a
 * greeting missing while languages are swapped.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class ResourceHelperTests : IDisposable
{
    private readonly string resources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

    private void WriteLanguage(string language, string text)
    {
        Directory.CreateDirectory(Path.Combine(resources, language));
        // The file is named after the resources directory name plus ".xml", inside a folder named
        // for the language.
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
        // The missing language has no fallback, so no texts remain loaded and even a known id
        // returns null.
        Assert.Null(ResourceHelper.GetString("greeting"));

        ResourceHelper.LoadResourcesDirectory("xx-absent", "xx-two");
        Assert.Equal("Salut", ResourceHelper.GetString("greeting"));
    }

    [Fact]
    public void ReadersSeeAWholeLanguageWhileAnotherIsLoaded()
    {
        WriteLanguage("xx-one", "Hello");
        WriteLanguage("xx-two", "Salut");
        ResourceHelper.LoadResourcesDirectory("xx-one");
        bool loading = true;
        Exception failure = null;
        Thread reader = new Thread(() =>
        {
            try
            {
                // Both languages define greeting, so a null here would mean a reader saw a
                // language that was only partly loaded.
                while (Volatile.Read(ref loading))
                    Assert.NotNull(ResourceHelper.GetString("greeting"));
            }
            catch (Exception error)
            {
                failure = error;
            }
        });
        reader.Start();

        for (int i = 0; i < 200 && failure == null; i++)
            ResourceHelper.LoadResourcesDirectory(i % 2 == 0 ? "xx-two" : "xx-one");
        loading = false;
        reader.Join();

        Assert.Null(failure);
    }
}
