/*
 * Declares the contract for moving node data into and out of the database, each direction guided
 * by a schema node and store settings.
 */
namespace DBStoreInterfaces
{
    using PluginInterfaces.Common;
    public interface IWorkControlDBDataCompositionProvider
    {
        //on save / update
        void DecompositeData(INodeDataManager element, INodeDataManager elementSchema, WorkControlDataDBStoreSettings storeSettings);

        //data read
        void CompositeData(INodeDataManager elementSchema, WorkControlDataDBStoreSettings storeSettings, INodeDataManager elementToFill);
    }
}
