<%@ Page Language="C#" Inherits="CmsStandIn.SettingsPage" %>
<%-- Stand-in for the CMS: the workflow's start parameters. --%>
<html><body><form runat="server">
<h1>ResizeImage start parameters</h1>
<asp:PlaceHolder ID="Editor" runat="server" />
<asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
<h2>Stored</h2><p><asp:Literal ID="Stored" runat="server" /></p>
<p><a href="Upload.aspx">Save an image</a></p>
</form></body></html>
