<%@ Page Language="C#" %>
<%-- Test check page: writes the page's own aesDecryptBase64 of the state query value, as the site compiles it. --%>
<%= System.Web.Compilation.BuildManager.GetCompiledType("~/App_Master/LineNotifyAuthorize.aspx").BaseType.GetMethod("aesDecryptBase64").Invoke(null, new object[] { Request.QueryString["state"], "YOUR_AES_KEY" }) %>
