/*
 * Data holder for a segment record: two integer ids and string timestamps.
 */
namespace Lanmerio.Common.AdminTool
{
    public class Segment
    {
        public int Id { get; set; }
        public int SegmentId { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
    }
}
