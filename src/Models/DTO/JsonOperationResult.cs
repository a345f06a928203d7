namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Reply envelope of the JSON routes: Data holds the payload when Success is true, otherwise
    /// Message holds the error text.
    /// </summary>
    public class JsonOperationResult<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
