/*
 * Holds the update web service address used for testing.
 */
namespace UpdateManager.Tools
{
    internal class TestUrls
    {
        public const string ApplicationUpdateService = "http://updates.example/ApplicationUpdateServiceTest/Service.asmx";
    }
}
