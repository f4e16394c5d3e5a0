/*
 * Renders a lambda body as text, replacing the parameter prefix with its type name: for parameter
 * p of type Order, "p.Total" becomes "Order.Total" and "AndAlso" becomes "&&".
 */
using System;
using System.Linq.Expressions;

namespace LannoTix.Core.Extensions
{
    internal static class ExpressionExtensions
    {
        public static string GetString<T>(this Expression<Func<T, object>> exp)
        {
            var method = exp.Body.ToString();
            var parameter = exp.Parameters[0].Name;
            var type = exp.Parameters[0].Type.Name;
            return method
                .Replace(parameter + ".", type + ".")
                .Replace("AndAlso", "&&");
        }
    }
}
