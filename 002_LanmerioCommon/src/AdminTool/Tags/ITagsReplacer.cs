/*
 * Maps one source string to a replaced string through Replace.
 */
namespace Lanmerio.Common.AdminTool.Tags
{
    public interface ITagsReplacer
    {
        string Replace(string source);
    }
}
