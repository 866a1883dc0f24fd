namespace Lanmerio.Common.Analytics.MindboxSdk;

/// <summary>
/// The platform's marketing SDK: started once, then fed named operations with JSON bodies.
/// </summary>
public interface IMindboxPlatformSdk
{
    void Init(string previousDeviceUuid);

    void ExecuteAsyncOperation(string operationSystemName, string operationBodyJson);
}
