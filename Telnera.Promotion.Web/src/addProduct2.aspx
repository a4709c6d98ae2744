<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.addProduct2" %>
<asp:Label id="Label1" runat="server"/>
