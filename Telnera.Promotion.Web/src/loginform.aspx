<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.loginform" %>
<html><body><form method="post" action="login.aspx">
用户名<input name="userName"/> 密码<input type="password" name="userpass"/> <input type="submit" value="登录"/>
</form></body></html>
