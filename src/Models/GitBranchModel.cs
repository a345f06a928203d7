/*
 * Carries one GitInfo string.
 */
namespace QUARENEX.Mobiles.Models
{
    public class GitBranchModel
    {
        public string GitInfo { get; set; }
    }
}
