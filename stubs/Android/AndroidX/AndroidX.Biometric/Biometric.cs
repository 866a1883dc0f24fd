// Stand-in for the Android host (AndroidX Biometric: androidx.biometric). Biometrics are a device: this
// host has no biometric hardware, so BiometricManager reports none and a prompt ends at once with the
// "no hardware" error, delivered through the caller's executor as on a phone without a sensor.
using System;
using Android.Content;
using Android.Runtime;
using AndroidX.Fragment.App;
using Java.Util.Concurrent;

namespace AndroidX.Biometric
{
    /// <summary>
    /// Only BiometricPrompt.Authenticate acts: it ignores the PromptInfo and hands the error to the
    /// given executor, so the callback runs whenever that executor runs the queued task.
    /// </summary>
    [Register("androidx/biometric/BiometricManager")]
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricErrorNoHardware = 12;

        private BiometricManager()
        {
        }

        public static BiometricManager From(Context context) => new BiometricManager();

        /// <summary>
        /// The answer is always the no-hardware code, whatever the context or device, unlike
        /// AndroidX, which checks the device's sensors.
        /// </summary>
        public int CanAuthenticate() => BiometricErrorNoHardware;
    }

    [Register("androidx/biometric/BiometricPrompt")]
    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwNotPresent = 12;

        private readonly IExecutor _executor;
        private readonly AuthenticationCallback _callback;

        public BiometricPrompt(FragmentActivity fragmentActivity, IExecutor executor, AuthenticationCallback callback)
        {
            _executor = executor;
            _callback = callback;
        }

        public BiometricPrompt(AndroidX.Fragment.App.Fragment fragment, IExecutor executor, AuthenticationCallback callback)
        {
            _executor = executor;
            _callback = callback;
        }

        public void Authenticate(PromptInfo info) =>
            _executor.Execute(new Java.Lang.Runnable(() =>
                _callback.OnAuthenticationError(ErrorHwNotPresent, new Java.Lang.String("Biometric hardware is not present"))));

        [Register("androidx/biometric/BiometricPrompt$AuthenticationCallback")]
        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            protected AuthenticationCallback()
            {
            }

            protected AuthenticationCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }
        }

        [Register("androidx/biometric/BiometricPrompt$AuthenticationResult")]
        public class AuthenticationResult : Java.Lang.Object
        {
        }

        [Register("androidx/biometric/BiometricPrompt$PromptInfo")]
        public class PromptInfo : Java.Lang.Object
        {
            private PromptInfo(Builder builder)
            {
                Title = builder.TitleText;
                Description = builder.DescriptionText;
                NegativeButtonText = builder.NegativeText;
                IsDeviceCredentialAllowed = builder.DeviceCredentialAllowed;
            }

            public string Title { get; }

            public string Description { get; }

            public string NegativeButtonText { get; }

            public bool IsDeviceCredentialAllowed { get; }

            [Register("androidx/biometric/BiometricPrompt$PromptInfo$Builder")]
            public class Builder : Java.Lang.Object
            {
                internal string TitleText;
                internal string DescriptionText;
                internal string NegativeText;
                internal bool DeviceCredentialAllowed;

                public Builder SetTitle(string title)
                {
                    TitleText = title;
                    return this;
                }

                public Builder SetDescription(string description)
                {
                    DescriptionText = description;
                    return this;
                }

                public Builder SetNegativeButtonText(string negativeButtonText)
                {
                    NegativeText = negativeButtonText;
                    return this;
                }

                public Builder SetDeviceCredentialAllowed(bool deviceCredentialAllowed)
                {
                    DeviceCredentialAllowed = deviceCredentialAllowed;
                    return this;
                }

                /// <summary>
                /// Build copies the builder's values without checking them, unlike AndroidX, which
                /// throws IllegalArgumentException when the title is empty, or when no negative
                /// button text is set and device credential is not allowed.
                /// </summary>
                public PromptInfo Build() => new PromptInfo(this);
            }
        }
    }
}
