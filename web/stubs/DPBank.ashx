<%@ WebHandler Language="C#" Class="Stubs.DPBankService" %>
