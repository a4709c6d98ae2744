<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.admin.userlist" %>
<html><body><h1>用户列表</h1></body></html>
