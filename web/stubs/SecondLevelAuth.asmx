<%@ WebService Language="C#" Class="Stubs.SecondLevelAuthService, Stubs" %>
