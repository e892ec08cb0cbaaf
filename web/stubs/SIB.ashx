<%@ WebHandler Language="C#" Class="Stubs.SIBBankService" %>
