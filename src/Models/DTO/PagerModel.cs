/*
 * Paging state: the page index, the page size and the total page count.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
    public class PagerModel
    {
        public int TotalPages { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
