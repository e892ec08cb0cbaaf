<%@ Page Language="C#" Inherits="Stubs.PaymentPage" %>
