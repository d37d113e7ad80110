using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using PluginInterfaces.Common;
using PluginSdk.Tools;
using ReportContentManaging.Report;
using ReportPluginInstall;
using ReportPluginInstall.BuildInfo;
using ReportPluginInstall.WorkControlsInfo;

namespace ModulesCaching.PluginsCache
{
    public class InstalledPlugin
    {
        private readonly PluginPacketInfo _packetInfo;
        private readonly string _packetDirectory;
        private readonly Image _pluginIcon = null;

        public InstalledPlugin(string packetDirectory)
        {
            if (string.IsNullOrEmpty(packetDirectory))
                throw new ArgumentNullException("packetDirectory");

            _packetDirectory = packetDirectory;
            _packetInfo = PluginPacketInfo.LoadFromDirectory(packetDirectory);

            if (!string.IsNullOrEmpty(_packetInfo.IconFile))
            {
                try
                {
                    var imagePath = Path.Combine(PluginPacketInfo.GetDataDirectory(packetDirectory), _packetInfo.IconFile);

                    using (Stream imageStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // GDI+ reads the source stream for the image's whole life, so the image gets
                        // a copy in memory that stays open, and the file itself is closed here.
                        var imageCopy = new MemoryStream();
                        imageStream.CopyTo(imageCopy);
                        imageCopy.Position = 0;
                        _pluginIcon = Image.FromStream(imageCopy);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Не удалось загрузить иконку плагина: " + e);
                }
            }
        }

        public string Id
        {
            get { return _packetInfo.PluginId; }
        }

        public string Text
        {
            get { return _packetInfo.Text; }
        }

        public string Description
        {
            get { return _packetInfo.Description; }
        }

        public Image Icon
        {
            get { return _pluginIcon; }
        }

        public IReadonlyReportBuildInfo BuildInfo
        {
            get { return _packetInfo.BuildInfo; }
        }

        public Version RequiredHostVersion
        {
            get { return _packetInfo.RequiredHostVersion; }
        }

        private KeyedList<ReportWorkControlInfo> _workControls
        {
            get { return _packetInfo.WorkControls.WorkControls; }
        }


        /// <summary>
        /// Возвращает информацию о рабочих контролах модуля
        /// </summary>
        public IReportWorkControlInfo[] GetWorkControlsInfo()
        {
            return _workControls.ToArray();
        }

        /// <summary>
        /// Если существует рабочий контрол с заданным идентификатором, 
        /// то возвращает информацию о нем, если нет - null
        /// </summary>
        public IReportWorkControlInfo GetWorkControlInfoIfPresent(string typeId)
        {
            if (!_workControls.ContainsId(typeId))
                return null;
            return _workControls[typeId];
        }

        /// <summary>
        /// <para>Возвращает рабочий контрол с указанным типом. </para>
        /// <para>При вызове данного метода подпись рабочего контрола не проверяется,
        /// поэтому проверять ее на доверие должен вызывающий код</para>.
        /// </summary>
        /// <param name="typeId">Идентификатор типа</param>
        public IWorkControl GetWorkControl(string typeId)
        {
            return GetWorkControl(typeId, false);
        }

        /// <summary>
        /// Возвращает рабочий контрол с указанным типом
        /// </summary>
        /// <param name="typeId">Идентифиикатор типа контрола</param>
        /// <param name="checkSign">Значение, определяющее, требуется ли проверять подпись модуля.
        /// Если да и подпись не соответвтует подписай выполняемого файла,
        /// то будет выполнен выхов исключения.</param>
        /// <returns></returns>
        /// <exception cref="Exception">Сборка, загружаемая в контрол подписана ключем , отличным от ключа процесса</exception>
        public IWorkControl GetWorkControl(string typeId, bool checkSign)
        {

            if (!_workControls.ContainsId(typeId))
                return null;

            var workControlInfo = _workControls[typeId];

            var fileName = Path.Combine(PluginPacketInfo.GetPluginModulesDirectory(_packetDirectory), workControlInfo.AssemblyFileName);


            var filePath = Debugging.FilesDebugLoadPaths.GetFilePath(workControlInfo.AssemblyFileName);

            // Позволяет загружать файлы из других директорий 
            // (в целях отладки)
            if (!string.IsNullOrEmpty(filePath))
            {
                fileName = filePath;
            }

            var assembly = Assembly.LoadFrom(fileName);

            if (checkSign)
            {
                var realKey = assembly.GetName().GetPublicKey() ?? new byte[] { 0 };
                var realKeyStr = Convert.ToBase64String(realKey);

                var mustBeKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey() ?? new byte[] { 0 };

                var mustBeKeyStr = Convert.ToBase64String(mustBeKey);

                if (realKeyStr != mustBeKeyStr)
                    throw new Exception("Редактор не может быть загружен, так как подпись модуля не соответсвтует подписи " +
                                        " выпоняемого модуля. PublicKey исходного файла: " + realKeyStr + ", требуемый PublicKey: " + mustBeKeyStr + ". Загружаемая сборка сборки: " +
                                        assembly.Location);

            }

            return (IWorkControl)assembly.CreateInstance(workControlInfo.ClassName);
        }


        /// <summary>
        /// Возвращает поток для чтения шаблона расчетов
        /// </summary>
        public Stream GetPluginTemplate()
        {
            return PluginSdk.Persistance.FileSystemTools.OpenFileReadonly(PluginPacketInfo.GetPluginTemplateFile(_packetDirectory));
        }


        /// <summary>
        /// Возвращает менеджер для чтения содержимого шаблона
        /// </summary>
        public ReportContentManager GetTemplateContentManager()
        {
            return new ReportContentManager(PluginPacketInfo.GetPluginTemplateFile(_packetDirectory),true);
        }

    }
}
