/*
 * Bridges the Android biometric prompt to a Task-based interface: AuthenticateAsync shows the
 * prompt and returns a task that this same object's prompt callbacks complete, true on success and
 * false on any error, such as the user pressing the negative button. The pending task lives in one
 * shared field, so a new call replaces it and only the latest caller's task is completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Biometric;
using AndroidX.Fragment.App;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Android.Common;

public class AndroidBiometricService : BiometricPrompt.AuthenticationCallback, IBiometryManager
{
    /// <summary>
    /// Null until AuthenticateAsync first runs; both callbacks assume it has been set.
    /// </summary>
    private TaskCompletionSource<bool>? _authTcs;

    public BiometryTypes CanAuthenticate()
    {
        var manager = BiometricManager.From(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!);

        // Any biometric success is reported as Face and every other result, including no
        // hardware or none enrolled, as None.
        if (manager.CanAuthenticate() == BiometricManager.BiometricSuccess)
        {
            return BiometryTypes.Face;
        }

        return BiometryTypes.None;
    }

    public Task<bool> AuthenticateAsync()
    {
        var fragmentActivity = (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as FragmentActivity)!;
        var executor = AndroidX.Core.Content.ContextCompat.GetMainExecutor(fragmentActivity);

        var promptInfo = new BiometricPrompt.PromptInfo.Builder()
            .SetTitle("Войти")
            .SetDescription("Используйте данные биометрии для входа в приложение")
            .SetNegativeButtonText("Отменить")
            .SetDeviceCredentialAllowed(false)
            .Build();

        // The prompt is hosted by the topmost fragment when one exists, otherwise by the activity
        // itself.
        var lastFragment = fragmentActivity.SupportFragmentManager.Fragments.LastOrDefault();
        var prompt = lastFragment == null
            ? new BiometricPrompt(fragmentActivity, executor, this)
            : new BiometricPrompt(lastFragment, executor, this);

        prompt.Authenticate(promptInfo);

        _authTcs = new TaskCompletionSource<bool>();

        return _authTcs.Task;
    }

    public void OpenBiometrySettings()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// A rejected biometric is not handled here, so the task stays pending while the prompt stays
    /// open.
    /// </summary>
    public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
    {
        base.OnAuthenticationError(errorCode, errString);
        _authTcs!.TrySetResult(false);
    }

    public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
    {
        base.OnAuthenticationSucceeded(result);
        _authTcs!.TrySetResult(true);
    }
}
