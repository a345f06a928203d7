/*
 * Turns a string dictionary into a query string without a leading '?'. Values are escaped with
 * Uri.EscapeDataString, so spaces become %20; for example, pairs a='x y' and b='1' give
 * 'a=x%20y&b=1' in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUARENEX.Mobiles.Utils
{
    public class QueryParametersCollection : Dictionary<string, string>
    {
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            bool isFirstPair = true;

            foreach (string paramName in this.Keys)
            {
                string paramValue = this[paramName];
                if (!isFirstPair)
                {
                    result.Append("&");
                }
                // A null value makes EscapeDataString throw ArgumentNullException; an empty
                // collection returns ''.
                result.AppendFormat("{0}={1}", Uri.EscapeDataString(paramName), Uri.EscapeDataString(paramValue));

                isFirstPair = false;
            }

            return result.ToString();
        }
    }
}
