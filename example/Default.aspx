<%@ Page Language="C#" %>
<%@ Register Assembly="ValmeRio.KFileUploadPlus.WebControls" Namespace="ValmeRio.KFileUploadPlus.WebControls" TagPrefix="kfu" %>
<script runat="server">
    // Each form gets its own upload id, which the target page and the progress bar look up.
    protected string UploadId = Guid.NewGuid().ToString();
</script>
<!DOCTYPE html>
<html>
<head><title>KFileUploadPlus example</title></head>
<body>
    <form runat="server">
        <kfu:KFileUploadPlusProgressBar ID="UploadProgress" runat="server" />
    </form>
    <form method="post" enctype="multipart/form-data" action="Upload.aspx?UploadId=<%= UploadId %>">
        <input type="file" name="File1" /><br />
        <input type="file" name="File2" /><br />
        <input type="file" name="File3" /><br />
        <input type="text" name="Comment" /><br />
        <input type="submit" value="Upload" />
    </form>
</body>
</html>
