/*
 * Input field settings: each configuration fixes the Android input type and holds a placeholder,
 * and the phone variant adds a mask option that pairs a mask string with a value listener.
 */
using Android.Text;

namespace Lanmerio.Android.Controls.Configuration.Input
{
    using InputMask;

    public abstract class InputConfiguration
    {
        public abstract InputTypes InputType { get; }
        public abstract string InitialPlaceHolder { get; set; }
    }

    public class PhoneInputConfiguration : InputConfiguration
    {
        public override InputTypes InputType => InputTypes.ClassPhone;
        public PhoneMaskOption MaskOptions { get; set; }
        public override string InitialPlaceHolder { get; set; }
    }

    public class PhoneMaskOption
    {
        /// <summary>
        /// Mask and listener are set once here; the properties have no setters.
        /// </summary>
        public PhoneMaskOption(string phoneMask, ValueListener valueListener)
        {
            PhoneMask = phoneMask;
            ValueListener = valueListener;
        }

        public string PhoneMask { get; }
        public ValueListener ValueListener { get; }
    }

    public class SimpeInputConfiguration: InputConfiguration
    {
        /// <summary>
        /// Numeric keyboard class, unlike the phone class used above.
        /// </summary>
        public override InputTypes InputType => InputTypes.ClassNumber;
        public override string InitialPlaceHolder { get; set; }
    }
}
