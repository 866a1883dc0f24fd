using Lanmerio.Tests.Core;
using Lanmerio.Tests.Start;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lanmerio.Tests.SignIn
{
    /// <summary>Sign-in jobs, each in an app started as the host starts it.</summary>
    [Collection(AppCollection.Name)]
    public sealed class SignInJobsTests : System.IDisposable
    {
        private readonly StartedApp _app = new();

        public void Dispose() => _app.Dispose();

        [Fact]
        public void TheKnownPhoneAndItsSmsPinReachHome()
        {
            _app.SignIn();
            Assert.NotNull(_app.WaitForScreen<Fragment>("Lanmerio.Android.Home.HomeFragment"));
            Assert.Contains("1250,00", _app.WaitForText("1250,00"));
        }
    }
}
