<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.sendMsg" %>
<html><body><form method="post" action="saveMsg.aspx">
收件人<input name="msgto"/> 标题<input name="title"/> <textarea name="content"></textarea> <input type="submit" value="发送"/>
</form></body></html>
