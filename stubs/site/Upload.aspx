<%@ Page Language="C#" Inherits="CmsStandIn.UploadPage" %>
<%-- Stand-in for the CMS: saves a file into a folder. --%>
<html><body><form runat="server" enctype="multipart/form-data">
<h1>Save an image</h1>
<p>Folder: <asp:TextBox ID="Folder" runat="server" Text="/images" /></p>
<p><asp:FileUpload ID="Upload" runat="server" /></p>
<asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
<h2>Host log</h2><p><asp:Literal ID="Log" runat="server" /></p>
<p><a href="Default.aspx">Start parameters</a></p>
</form></body></html>
