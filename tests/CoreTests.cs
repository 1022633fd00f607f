/*
 * Tests three things: the HTML upload report, the finding of a report by input name, and the
 * saving of an uploaded file from its temporary file. They also check that EntityBodyStream reads
 * a request body first from the preloaded bytes and then from the connection, using
 * TestWorkerRequest to supply both parts.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using ValmeRio.KFileUploadPlus;
using Xunit;

public class UploadReportTests
{
    [Fact]
    public void HtmlReportRendersEachReportsFieldsEncoded()
    {
        KUploadReportCollection reports = new KUploadReportCollection();
        reports.Add(new KUploadReport { OriginalFileName = "a<b>.txt", NewFileName = "1_a.txt", SourceLocation = "C:\\in\\a.txt", DestinationLocation = "/site/Uploads/1_a.txt", FileSize = "42", DownloadLink = "Uploads/1_a.txt", Error = "none" });
        // Only the original file name is set here, so the other cells of this row come out empty.
        reports.Add(new KUploadReport { OriginalFileName = "second.bin" });

        string html = KUploadReport.HTMLUploadReport(reports);

        // Angle brackets are HTML-encoded, while backslashes and slashes pass through unchanged.
        Assert.Contains("<td>a&lt;b&gt;.txt</td><td>1_a.txt</td><td>C:\\in\\a.txt</td><td>/site/Uploads/1_a.txt</td><td>42</td><td>Uploads/1_a.txt</td><td>none</td>", html);
        Assert.Contains("<td>second.bin</td>", html);
        // Splitting on "<tr>" gives one more piece than there are rows, so 3 means the header row
        // plus one row for each of the two reports.
        Assert.Equal(3, html.Split(new[] { "<tr>" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void FindReportReturnsTheReportOfTheGivenInput()
    {
        KUploadReportCollection reports = new KUploadReportCollection();
        KUploadReport first = new KUploadReport();
        first.SetInputName("File1");
        KUploadReport second = new KUploadReport();
        second.SetInputName("File2");
        reports.Add(first);
        reports.Add(second);

        // Assert.Same checks that the very object added is returned, not an equal copy.
        Assert.Same(second, reports.FindReport("File2"));
    }
}

public class UploadedFileTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, and Dispose
    /// removes it.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "kfu-tests-" + Guid.NewGuid().ToString("N"));

    public UploadedFileTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    private KUploadedFile Uploaded(string content)
    {
        string temp = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
        File.WriteAllText(temp, content);
        // The content is ASCII, so its character count equals its byte count in the file.
        return new KUploadedFile { FileName = "a.txt", TempFileName = temp, ContentLength = content.Length };
    }

    [Fact]
    public void SaveAsMovesTheTemporaryFile()
    {
        KUploadedFile file = Uploaded("body");
        string target = Path.Combine(folder, "a.txt");

        file.SaveAs(target, false);

        Assert.Equal("body", File.ReadAllText(target));
        // The temporary file is gone after the save, so SaveAs moves the file rather than copying
        // it.
        Assert.False(File.Exists(file.TempFileName));
    }

    [Fact]
    public void SaveAsWithOverwriteReplacesAnExistingFile()
    {
        KUploadedFile file = Uploaded("new");
        string target = Path.Combine(folder, "a.txt");
        File.WriteAllText(target, "old");

        file.SaveAs(target, true);

        Assert.Equal("new", File.ReadAllText(target));
    }

    [Fact]
    public void SaveAsWithoutOverwriteLeavesAnExistingFileAndRaises()
    {
        KUploadedFile file = Uploaded("new");
        string target = Path.Combine(folder, "a.txt");
        File.WriteAllText(target, "old");

        Assert.ThrowsAny<Exception>(() => file.SaveAs(target, false));

        Assert.Equal("old", File.ReadAllText(target));
        // When the save fails, the target file keeps its old content and the temporary file is
        // left in place.
        Assert.True(File.Exists(file.TempFileName));
    }
}

public class EntityBodyStreamTests
{
    [Fact]
    public void ReadsThePreloadedBodyThenTheConnection()
    {
        // The body is four preloaded bytes followed by four on the connection, so Content-Length
        // is 8.
        TestWorkerRequest request = new TestWorkerRequest(Encoding.ASCII.GetBytes("HEAD"), Encoding.ASCII.GetBytes("TAIL"));
        EntityBodyStream stream = new EntityBodyStream(request);
        byte[] buffer = new byte[8];

        Assert.Equal(3, stream.Read(buffer, 0, 3));
        // This read spans the last preloaded byte "D" and all four connection bytes "TAIL".
        Assert.Equal(5, stream.Read(buffer, 3, 5));

        Assert.Equal("HEADTAIL", Encoding.ASCII.GetString(buffer));
        Assert.Equal(stream.Length, stream.Position);
        // Once the position has reached the length, a further read throws instead of returning 0.
        Assert.ThrowsAny<Exception>(() => stream.Read(buffer, 0, 1));
    }

    [Fact]
    public void WithoutAPreloadedBodyReadsOnlyTheConnection()
    {
        // With no preloaded body, the first read goes straight to the connection.
        EntityBodyStream stream = new EntityBodyStream(new TestWorkerRequest(null, Encoding.ASCII.GetBytes("BODY")));
        byte[] buffer = new byte[4];

        Assert.Equal(4, stream.Read(buffer, 0, 4));

        Assert.Equal("BODY", Encoding.ASCII.GetString(buffer));
    }
}
