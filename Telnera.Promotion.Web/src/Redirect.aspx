<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.Redirect" %>
<html><body><p>正在跳转...</p><script>window.location.href="/";</script></body></html>
