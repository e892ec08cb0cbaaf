<%@ WebService Language="C#" Class="Stubs.INGService, Stubs" %>
