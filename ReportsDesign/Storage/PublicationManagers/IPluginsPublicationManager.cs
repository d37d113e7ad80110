using System.IO;
using PluginSdk.Persistance;
using ReportsDesign.Storage.Publications;

namespace ReportsDesign.Storage.PublicationManagers
{
    /// <summary>
    /// Интерфейс, описывающий требования к объекту-менеджеру публикаций для css-файлов и
    /// пакетов плагинов
    /// </summary>    
    public interface IPluginsPublicationManager
    {
        /// <summary>
        /// Собрать информацию для публикации, необходимую пользователю. Сопоставленный менеджеру файл с пакетами уже должен быть создан
        /// дизайнером предварительно. 
        /// </summary>
        PublicationDescription GetPublicationDescription();

        /// <summary>
        /// Метод, записывающий файл-пакет в поток outputStream
        /// </summary>
        /// <param name="outputStream">Поток для записи файла</param>
        void GetPublicationContent(Stream outputStream);

        /// <summary>
        /// Метод, записывающий в поток опубликованный установочный файл-пакет указанного плагина.
        /// </summary>
        /// <param name="pluginId">Идентификатор плагина</param>
        /// <param name="outputStream">Поток для записи пакета</param>
        void GetPublicatedPluginInstallPacket(string pluginId, Stream outputStream);        
    }
}
