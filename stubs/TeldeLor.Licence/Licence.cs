// Stand-in for the TeldeLor licence library: it has no licence server and refuses every key.
namespace TeldeLor.Licence
{
    public enum LicType
    {
        Ok,
        Demo,
        Demo_time_expired,
        Free_key,
        NotOk
    }

    public static class LicStatus
    {
        /// <summary>Answers NotOk for every site, module and key.</summary>
        public static LicType Check(string storeLocation, string moduleName, string key)
        {
            return LicType.NotOk;
        }
    }

    public class Licence
    {
        /// <summary>Answers the refusal, in the "key,message" form the caller splits.</summary>
        public string GetTheLicense(string storeLocation, string moduleName)
        {
            return $",No licence is granted to {moduleName} at {storeLocation}";
        }

        public void EndSession()
        {
        }
    }
}
