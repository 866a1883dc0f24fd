/*
 * Holds one tooltip's settings as a read-only object: the constructor copies each of its seven
 * arguments into a get-only property, so priority, show count, target, title, title icon,
 * description and audience cannot change after construction.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Common.Tooltips;

public class Tooltip
{
    public Tooltip(
        int priority,
        int showCount,
        TooltipTargetType target,
        string title,
        TooltipTitleIconType titleIcon,
        string description,
        AudienceType audience
    ) {
        Priority = priority;
        ShowCount = showCount;
        Target = target;
        Title = title;
        TitleIcon = titleIcon;
        Description = description;
        Audience = audience;
    }

    public int Priority { get; }
    public int ShowCount { get; }
    public TooltipTargetType Target { get; }
    public string Title { get; }
    public TooltipTitleIconType TitleIcon { get; }
    public string Description { get; }
    public AudienceType Audience { get; }
}
