/*
 * Declares readable and writable module storage details: directory, assembly name, file name,
 * version and class name.
 */
namespace ProjectFramework.ModulesStoring
{
    public interface IModuleStoreInfo
    {
        string ModulesDirectory { get; set; }
        string AssemblyName { get; set; }
        string AssemblyFileName { get; set; }
        System.Version AssemblyVersion { get; set; }
        string ClassName { get; set; }
    }
}
