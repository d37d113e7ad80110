using System.IO;
using ProjectFramework.References;

namespace ReportsDesign.Storage.PublicationManagers
{
    /// <summary>
    /// Shared contract for the file-based and database-based publication managers.
    /// </summary>
    public interface IReferencesPublicationManager
    {
        /// <summary>Метод, возвращающий информацию об скомпилированном пакете, на основе которого
        /// можно восстановить <see cref="CompiledReference"/>.</summary>        
        CompiledReferenceInfo GetCurrentReferencesInfo();

        /// <summary>Метод, записывающий в поток скомпилированные справочники</summary>
        /// <param name="writeableStream">Стрим для записи</param>
        void GetCurrentCompiledReferencesPacket(Stream writeableStream);        
    }
}
