namespace QUARENEX.Mobiles.Models.DTO
{
    public class OperationResult<T>
    {
        /// <summary>
        /// Gets or sets the additional object that could return in response.
        /// </summary>
        public T data { get; set; }

        /// <summary>
        /// Gets or sets operation message.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// If false, message contains error text, otherwise message contains usually empty string.
        /// </summary>
        public virtual bool success { get; set; }
    }

    /// <summary>
    /// success always reads true, and assigning it has no effect, including during deserialization.
    /// </summary>
    public class SuccessOperationResult : OperationResult<object>
    {
        public override bool success
        {
            get
            {
                return true;
            }

            set
            {
                // Do nothing.
            }
        }
    }

    public class ErrorOperationResult : OperationResult<object>
    {
        public ErrorOperationResult()
        {
        }

        /// <summary>
        /// The text goes into message, which by the success contract above holds the error when
        /// success is false.
        /// </summary>
        public ErrorOperationResult(string errorText)
        {
            this.message = errorText;
        }

        /// <summary>
        /// success always reads false, whatever is assigned to it.
        /// </summary>
        public override bool success
        {
            get
            {
                return false;
            }

            set
            {
                // Do nothing.
            }
        }
    }
}
