<%@ Control Language="C#" AutoEventWireup="true" Inherits="EPiServer.Labs.Workflows.ImageResize.ResizeWorkflowUI" %>
<p>Folder: <asp:TextBox ID="VirtualPath" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="VirtualPath" ErrorMessage="The folder is required." /></p>
<p><asp:CheckBox ID="IncludeSubfolders" runat="server" Text="Include subfolders" /></p>
<p>File name mask: <asp:TextBox ID="FileNameMask" runat="server" /></p>
<p>Max width: <asp:TextBox ID="MaxWidth" runat="server" /></p>
<p>Max height: <asp:TextBox ID="MaxHeight" runat="server" /></p>
<p>New file name: <asp:TextBox ID="NewFileName" runat="server" /></p>
