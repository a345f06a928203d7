/*
 * Extension methods that read the PropertyInfo, or just its name, from a lambda such as x =>
 * x.Name. They check that the lambda selects a property, not a method or field, declared on
 * TSource or on a class TSource derives from.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace QUARENEX.Mobiles.Helpers
{
    public static class PropertyInfoHelper
    {
        public static string GetPropertyName<TSource, TProperty>(this TSource t, Expression<Func<TSource, TProperty>> propertyLambda)
        {
            string propertyName = t.GetPropertyInfo(propertyLambda).Name;
            return propertyName;
        }


        /// <summary>
        /// The value of t is never read; it only lets the compiler infer TSource.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<TSource, TProperty>(this TSource t, Expression<Func<TSource, TProperty>> propertyLambda)
        {
            Type type = typeof(TSource);
            var typeInfo = type.GetTypeInfo();

            // A lambda such as x => x.GetName() has a method-call body and fails here. A
            // value-type property converted to object arrives wrapped in a conversion node and is
            // rejected with the same message.
            MemberExpression member = propertyLambda.Body as MemberExpression;
            if (member == null)
                throw new ArgumentException(String.Format(
                    "Expression '{0}' refers to a method, not a property.",
                    propertyLambda));

            PropertyInfo propInfo = member.Member as PropertyInfo;
            if (propInfo == null)
                throw new ArgumentException(String.Format(
                    "Expression '{0}' refers to a field, not a property.",
                    propertyLambda));

            // Accepts a property declared on TSource itself or on any base class of TSource.
            if (type != propInfo.DeclaringType && !typeInfo.IsSubclassOf(propInfo.DeclaringType))
                throw new ArgumentException(String.Format(
                    "Expresion '{0}' refers to a property that is not from type {1}.",
                    propertyLambda.ToString(),
                    type));

            return propInfo;
        }
    }
}
