<%@ WebHandler Language="C#" Class="Stubs.OrderGateway" %>
