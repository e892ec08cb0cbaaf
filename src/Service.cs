using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using NetNetSL;
using Newtonsoft.Json;

namespace WEBBL
{
    /// <summary>
    /// The start (Service.ashx): a POST with op=Class.Method, a public static method of a WEBBL
    /// class, and its arguments as repeated arg fields. The WebGenericResponse it returns is
    /// processed for the client named in the field product (HTML5 unless SL or Diet) and written
    /// as JSON. An argument of another type than a plain value (a DataTable, a dictionary, a JArray)
    /// is sent as JSON; a job that returns nothing answers its ref arguments.
    /// </summary>
    public class Service : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string strOp = context.Request.Form["op"] ?? string.Empty;
            string[] arrArgs = context.Request.Form.GetValues("arg") ?? new string[0];
            int iDot = strOp.LastIndexOf('.');
            Type type = iDot > 0 ? typeof(Service).Assembly.GetType("WEBBL." + strOp.Substring(0, iDot)) : null;
            MethodInfo method = type == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == strOp.Substring(iDot + 1)
                    && m.GetParameters().Count(p => !p.IsOptional) <= arrArgs.Length
                    && m.GetParameters().Length >= arrArgs.Length);
            if (method == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Write("No job " + strOp + " takes " + arrArgs.Length + " arguments");
                return;
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = i < arrArgs.Length ? ConvertArgument(arrArgs[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is JsonException)
            {
                context.Response.StatusCode = 400;
                context.Response.Write("Bad argument: " + ex.Message);
                return;
            }

            object result = method.Invoke(null, values);
            if (method.ReturnType == typeof(void))
            {
                // A job that answers through its ref arguments (a menus table it filters) answers those.
                result = values.Where((value, i) => parameters[i].ParameterType.IsByRef).ToArray();
            }
            else if (result is HtmlAgilityPack.HtmlNode)
            {
                result = ((HtmlAgilityPack.HtmlNode)result).OuterHtml;
            }
            WebGenericResponse objResponse = result as WebGenericResponse;
            if (objResponse != null)
            {
                switch (context.Request.Form["product"])
                {
                    case "SL":
                        result = CommonMethods.ProcessResponseForSL(objResponse);
                        break;
                    case "Diet":
                        result = CommonMethods.ProcessResponseForDiet(objResponse);
                        break;
                    default:
                        result = CommonMethods.ProcessResponseForHTML5(objResponse);
                        break;
                }
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(result));
        }

        private static object ConvertArgument(string strValue, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (Type.GetTypeCode(type) == TypeCode.Object && type != typeof(object))
            {
                return JsonConvert.DeserializeObject(strValue, type);
            }
            if (type == typeof(object) && (strValue.StartsWith("[") || strValue.StartsWith("{")))
            {
                // An object parameter (UpdateUserLimit's request) takes JSON as a JArray or JObject.
                return Newtonsoft.Json.Linq.JToken.Parse(strValue);
            }
            return type.IsEnum ? Enum.Parse(type, strValue) : Convert.ChangeType(strValue, type, CultureInfo.InvariantCulture);
        }
    }
}
