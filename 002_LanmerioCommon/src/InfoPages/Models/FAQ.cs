/*
 * Domain model for a named FAQ group, holding its id, name and list of entries, with no JSON
 * mapping.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.InfoPages.Models;

public class FAQ
{
    public FAQ(int id, string name, List<FAQEntry> entries)
    {
        Id = id;
        Name = name;
        Entries = entries;
    }

    public int Id { get; set; }
    public string Name { get; set; }
    public List<FAQEntry> Entries { get; set; }
}
