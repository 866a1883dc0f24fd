/*
 * Wraps an OnboardingModel for display, passing the title, description and button text through
 * unchanged and turning a null animation or picture URL into an empty string.
 */
using Lanmerio.Common.AdminTool.Onboardings.Models;

namespace Lanmerio.Common.AdminTool.Onboardings
{
    public class OnboardingItemViewModel
    {
        public OnboardingModel Model { get; private set; }
        public OnboardingItemViewModel(OnboardingModel model)
        {
            Model = model;
        }

        public string Title => Model.Title;
        public string Description => Model.Description;
        public string ButtonText => Model.ButtonText;
        public string AnimationUrl => Model.AnimationUrl ?? string.Empty;
        public string PictureUrl => Model.PictureUrl ?? string.Empty;
    }
}
