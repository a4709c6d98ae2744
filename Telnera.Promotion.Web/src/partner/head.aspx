<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.partner.head" %>
<div>合作伙伴</div>
