<%@ WebHandler Language="C#" Class="Stubs.VASService" %>
