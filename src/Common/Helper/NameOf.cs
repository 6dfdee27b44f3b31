using System;
using System.Linq.Expressions;

namespace Common.Helper
{
    /// <summary>
    /// The name of a property of T, taken from a lambda that reads it, for bindings by name.
    /// </summary>
    public static class NameOf<T>
    {
        /// <summary>
        /// The name of the property the lambda reads (x => x.Name gives "Name").
        /// </summary>
        public static string Prop<TProperty>(Expression<Func<T, TProperty>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
