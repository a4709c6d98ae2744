<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.bbsuploadimage" %>
<html><body><form runat="server" enctype="multipart/form-data"><table><tr>
<td id="TD1" runat="server"><input type="file" id="File1" runat="server"/><input type="image" id="Image1" runat="server" alt="上传"/></td>
</tr></table></form></body></html>
