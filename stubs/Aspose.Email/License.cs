// Stand-in for Aspose.Email's License and SaveOptions. The replacement has no licensing of its own,
// so SetLicense does nothing; the program's own limit (globalVar.lic) stays in force.
namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
        }
    }

    public class SaveOptions
    {
        public static readonly SaveOptions DefaultEml = new SaveOptions();
        public static readonly SaveOptions DefaultHtml = new SaveOptions();
        public static readonly SaveOptions DefaultMhtml = new SaveOptions();
        public static readonly SaveOptions DefaultMsg = new SaveOptions();
    }
}
