/*
 * Holds a token response as plain properties. The outer class has text status, result, error and a
 * formatted response. The token itself, with its type, version, masked data, issuer and card data
 * type, is nested in IFieldsTokenData.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class IFieldsTokenResponseModel
    {
        public string XRefNum { get; set; }
        public string XAssemblyVersion { get; set; }
        public string XStatus { get; set; }
        public string XResult { get; set; }
        public string XError { get; set; }
        public IFieldsTokenData XResultData { get; set; }
        public string XFormattedResponse { get; set; }
    }

    public class IFieldsTokenData
    {
        public string XToken { get; set; }
        public string XTokenType { get; set; }
        public string XTokenVersion { get; set; }
        public string XMaskedData { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the UTC offset of the creation time, while the other token fields
        /// are all strings.
        /// </summary>
        public DateTimeOffset XTokenCreationTime { get; set; }
        public string XIssuer { get; set; }
        public string XCardDataType { get; set; }
    }
}
