<%@ WebHandler Language="C#" Class="Stubs.SSOService" %>
