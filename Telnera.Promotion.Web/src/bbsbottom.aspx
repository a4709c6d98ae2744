<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.bottom" %>
<div>论坛底部</div>
