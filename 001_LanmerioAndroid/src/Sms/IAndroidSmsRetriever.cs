/*
 * Extends the common ISmsRetriever contract with a method that takes an SMS as a string.
 */
using Lanmerio.Common.Sms;

namespace Lanmerio.Android.Sms
{
    public interface IAndroidSmsRetriever : ISmsRetriever
    {
        public void RetrieveSms(string sms);
    }
}
