<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.partner.index" %>
<html><body><h1>合作伙伴</h1><a href="login.aspx">登录</a></body></html>
