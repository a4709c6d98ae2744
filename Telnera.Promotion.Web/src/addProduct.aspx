<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.addProduct" %>
<html><body><form method="post" action="addProduct2.aspx" enctype="multipart/form-data">
名称<input name="productName"/> 厂家<input name="factory"/> 网址<input name="url"/> 价格<input name="price"/>
类别<input name="productClass"/> 品牌<input name="brandID"/> 图片<input type="file" name="UpFile"/>
<textarea name="description"></textarea> <input type="submit" value="添加"/>
</form></body></html>
