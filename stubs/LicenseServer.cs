/*
 * STAND-IN for the licence server, which cannot be had here. It always refuses: every check and
 * every key is answered unlicensed. No key, setting or date passes it; do not add one.
 */
namespace Licensing
{
    public sealed record LicenseCheckResult(bool IsLicensed, string Message);

    public static class LicenseServer
    {
        /// <summary>Checks the licence, with the key the user entered (null when none): always refused.</summary>
        public static LicenseCheckResult Check(string key) =>
            new LicenseCheckResult(false, key == null
                ? "No licence: the licence server cannot be reached."
                : "The key was refused: the licence server cannot be reached.");
    }
}
