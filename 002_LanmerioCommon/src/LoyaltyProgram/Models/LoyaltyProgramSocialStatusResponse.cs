/*
 * Models a social status response: a code, a boolean value, and its segments, where each segment
 * is a code with an integer id.
 */
using System.Collections.Generic;
namespace Lanmerio.Common.LoyaltyProgram.Models;

public class LoyaltyProgramSocialStatusSegment
{
    public LoyaltyProgramSocialStatusSegment(string code, int id)
    {
        Code = code;
        Id = id;
    }
    
    public string Code { get; set; }
    
    public int Id { get; set; }
}

public class LoyaltyProgramSocialStatusResponse
{
    /// <summary>
    /// The constructor overwrites this empty-string default with the code passed in, even when that
    /// code is null.
    /// </summary>
    public string Code { get; set; } = string.Empty;
    
    public LoyaltyProgramSocialStatusResponse(IEnumerable<LoyaltyProgramSocialStatusSegment> segments, string code, bool value)
    {
        Segments = segments;
        Code = code;
        Value = value;
    }
    
    public IEnumerable<LoyaltyProgramSocialStatusSegment> Segments { get; set; }

    public bool Value { get; set; }
}
