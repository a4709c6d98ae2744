<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.bbsHeadMenu" %>
<div><a href="/bbsclub.aspx">论坛首页</a></div>
