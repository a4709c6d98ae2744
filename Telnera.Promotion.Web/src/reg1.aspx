<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.reg1" %>
<html><body><form method="post" action="reg3.aspx">
用户名<input name="name"/> 密码<input type="password" name="password"/> 电子邮件<input name="email"/>
<select name="userType"><option value="0">个人</option><option value="1">企业</option></select> <input type="submit" value="注册"/>
</form></body></html>
