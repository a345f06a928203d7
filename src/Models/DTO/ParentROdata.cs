namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Wraps a payload under the ROdata key for posting.
    /// </summary>
    public class ParentROdata<T>
    {
        public T ROdata { get; set; }

        public ParentROdata(T data)
        {
            ROdata = data;
        }
    }
}
