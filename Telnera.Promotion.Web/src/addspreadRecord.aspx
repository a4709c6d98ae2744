<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.addspreadRecord" %>
<html><body><form runat="server">
<asp:Label id="Label1" runat="server">推广网址(空格分隔)</asp:Label>
<asp:TextBox id="TextBox1" runat="server"/>
<asp:Button id="Button1" runat="server" Text="添加"/>
<asp:Label id="Label2" runat="server"/>
</form></body></html>
