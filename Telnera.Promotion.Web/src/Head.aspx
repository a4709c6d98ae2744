<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.Head" %>
<html><body><div><a href="/">首页</a> <a href="/loginform.aspx">登录</a> <a href="/reg1.aspx">注册</a> <a href="/logout.aspx">退出</a></div></body></html>
