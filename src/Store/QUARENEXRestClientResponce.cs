/*
 * Carries the outcome of one ExecuteTaskAsync call: either the body text, or, when sending failed,
 * IsError with the caught exception and Content left null.
 */
using System;

namespace QUARENEX.Mobiles.Store
{
    public class QUARENEXRestClientResponce
    {
        public bool IsError { get; set; }
        public Exception Exception { get; set; }
        private string _Content { get; set; }
        public string Content
        {
            get
            {
                return _Content;
            }
        }

        public void SetContent(string content)
        {
            this._Content = content;
        }
    }
}
