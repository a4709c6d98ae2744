<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.updatebbssecondclasssequence" %>
<asp:Label id="Label1" runat="server"/><asp:Label id="Label2" runat="server"/>
