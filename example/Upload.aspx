<%@ Page Language="C#" %>
<%@ Import Namespace="ValmeRio.KFileUploadPlus" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        KUploadFileControl upload = new KUploadFileControl();
        upload.AutoSave();
        if (upload.HasError())
            Response.Write(Server.HtmlEncode(upload.Error));
        else
            Response.Write(KUploadReport.HTMLUploadReport(upload.ReportCollection));
    }
</script>
