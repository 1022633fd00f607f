<%-- Stand-in for the licence server (not its code): a SOAP service whose IsDemoExpired answers
     true, expired, for every key. --%>
<%@ WebService Language="C#" Class="KLicenseService" %>
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(Name = "KLicenseServiceSoap", Namespace = "http://tempuri.org/")]
public class KLicenseService : WebService
{
    [WebMethod]
    public bool IsDemoExpired(string sKey)
    {
        return true;
    }
}
