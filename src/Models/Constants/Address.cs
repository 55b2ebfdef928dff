/*
 * Compile-time platform constants: an RSA public key in XML key form and endpoint URLs, each built
 * by concatenating a path onto BaiscAddress, so changing it moves all three endpoints.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.Constants
{
    public class Address
    {
        public const string SoftwarePlatformSerectKey = "<RSAKeyValue><Modulus>YOUR_PLATFORM_KEY_MODULUS</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        public const string BaiscAddress = "http://api.lesson-platform.example";
        public const string SoftwareBindUrl = BaiscAddress + "/v1/group/binding";
        public const string WhiteUrl = BaiscAddress + "/v1/secret/whitelist";
        public const string UpdateUrl = BaiscAddress + "/v1/version/last?id=34&beta=0";
    }
}
