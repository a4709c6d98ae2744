<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.partner.login" %>
<html><body><form runat="server">
<asp:Label id="Label1" runat="server">用户名</asp:Label><asp:TextBox id="userName" runat="server"/>
<asp:Label id="Label2" runat="server">密码</asp:Label><asp:TextBox id="userPass" runat="server" TextMode="Password"/>
<asp:Button id="Button1" runat="server" Text="登录"/>
<asp:Label id="Label3" runat="server"/>
</form></body></html>
