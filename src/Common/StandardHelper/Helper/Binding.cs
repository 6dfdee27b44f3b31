using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace StandardHelper.Helper
{
    /// <summary>
    /// Property paths taken from lambdas, so a path written in code follows a renamed property.
    /// </summary>
    public static class Binding
    {
        public static class Path
        {
            /// <summary>
            /// The path of the property the lambda reads: d => d.DocumentCode gives "DocumentCode",
            /// d => d.Warehouse.ID gives "Warehouse.ID".
            /// </summary>
            public static string GetPath<T>(Expression<Func<T, object>> expression)
            {
                Expression body = expression.Body;
                // A value-type property comes boxed to object.
                if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                    body = unary.Operand;

                List<string> names = new List<string>();
                while (body is MemberExpression member)
                {
                    names.Insert(0, member.Member.Name);
                    body = member.Expression;
                }

                if (names.Count == 0)
                    throw new ArgumentException("The lambda does not read a property.", nameof(expression));

                return string.Join(".", names);
            }
        }
    }
}
