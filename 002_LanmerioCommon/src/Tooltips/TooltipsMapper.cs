/*
 * Copies each field of a tooltip DTO into the domain Tooltip one to one, with no validation or
 * defaults.
 */
namespace Lanmerio.Common.Tooltips;

public static class TooltipsMapper
{

    public static Tooltip ToModel(TooltipDto tooltipDto)
    {
        return new Tooltip(
            priority: tooltipDto.Priority, 
            showCount: tooltipDto.ShowCount, 
            target: tooltipDto.Target, 
            title: tooltipDto.Title, 
            titleIcon: tooltipDto.TitleIcon, 
            description: tooltipDto.Description, 
            audience: tooltipDto.Audience);
    }
}
