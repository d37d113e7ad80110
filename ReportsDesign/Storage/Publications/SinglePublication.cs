using System;
using System.Collections.Generic;
using System.IO;
using ProjectFramework.Sections;
using ProjectFramework.Common;
using PluginSdk.Persistance;
using ReportsDesign.Storage.ReportProject;
using ReportsDesign.Storage.Published;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage.Sections;

namespace ReportsDesign.Storage.Publications
{
    /// <summary>
    /// Класс менеджера информации об одной публикации
    /// Слово Single говорит о том, что данный менеджер умеет работать только с одной публикацией в одном месте.
    /// Предназначен для построения публикаций, заливки их в процессе тестирования или заливки в БД для конечных клиентов
    /// </summary>
    public class SinglePublication
    {
        #region Имена файлов и папок, с которыми работает менеджер
        private const string PublicationDescriptorFileName = "PublicationDescription.xml";
        private const string SectionsDirectoryName = "Sections";
        private const string PluginsDirectoryName = "Plugins";

        /// <summary>
        /// Файл, в котором хранится информация об описательной информации по публикации
        /// </summary>
        private readonly PublicationDescription _publicationDescription = null;

        /// <summary>
        /// Менеджер разделов
        /// </summary>
        private readonly ReportSectionsManager _sections = null;

        /// <summary>
        /// Менеджер плагинов
        /// </summary>
        private readonly SinglePublicationPluginsManager _plugins = null;

        /// <summary>
        /// Корневая папка менеджера. Там лежат все данные, с которыми он работает
        /// </summary>
        private readonly string _rootDirectory = null;
        #endregion

        #region Открытые свойства, через которые можно получить доступ к данным публикации
        /// <summary>
        /// Корневой каталог публикации
        /// </summary>
        public string RootDirectory { get { return _rootDirectory; } }

        /// <summary>
        /// Полный путь до файла с описанием публикации
        /// </summary>
        private string PublicationDescriptorFile
        {
            get { return Path.Combine(_rootDirectory, PublicationDescriptorFileName); }
        }

        /// <summary>
        /// Каталог, в котором хранятся данные о разделах
        /// </summary>
        private string SectionsDirectory
        {
            get { return Path.Combine(_rootDirectory, SectionsDirectoryName); }
        }

        /// <summary>
        /// Каталог, в котором хранятся данные о плагинах
        /// </summary>
        private string PluginsDirectory
        {
            get { return Path.Combine(_rootDirectory, PluginsDirectoryName); }
        }



        /// <summary>
        /// Информация из файла, содержащего описание публикации
        /// </summary>
        public PublicationDescription PublicationDescription { get { return _publicationDescription; } }

        /// <summary>
        /// Менеджер разделов
        /// </summary>
        private ReportSectionsManager Sections { get { return _sections; } }

        /// <summary>
        /// Менеджер плагинов
        /// </summary>
        private SinglePublicationPluginsManager Plugins { get { return _plugins; } }


        /// <summary>
        /// Выдает информацию о разделе
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IReportSectionInfo GetSectionInfo( string id )
        {
            return this.Sections.GetReportSection( id );
        }

        /// <summary>
        /// Выдает список всех установленных разделов
        /// </summary>
        /// <returns></returns>
        public List<IReportSectionInfo> GetSections()
        {
            return this.Sections.GetReportSections();
        }

        /// <summary>
        /// Выдает информацию об установленном плагине
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IPublicatedPluginInfo GetPluginInfo( string id )
        {
            return Plugins.GetPublicatedPluginInfo( id );
        }

        /// <summary>
        /// Выдает список всех установленных плагинов
        /// </summary>
        /// <returns></returns>
        public List<IPublicatedPluginInfo> GetPlugins()
        {
            return Plugins.GetPublicatedPlugins();
        }
        #endregion

        /// <summary>
        /// Создает менеджер публикаций непосредственно из указанной папки
        /// </summary>
        /// <param name="rootDirectory"></param>
        public SinglePublication( string rootDirectory ) : this( rootDirectory, null )
        { }

        /// <summary>
        /// Создает менеджер публикаций непосредственно из папки и объекта с информацией о публикации
        /// При этом директория, в которой размещается информация о публикации не проверяется
        /// </summary>
        /// <param name="rootDirectory"></param>
        /// <param name="description"></param>
        private SinglePublication( string rootDirectory, PublicationDescription description )
        {
            // An empty string is rejected together with null, with the same exception type.
            if( string.IsNullOrEmpty( rootDirectory ) )
                throw new ArgumentNullException( "rootDirectory" );

            _rootDirectory = rootDirectory;

            // Если определено описание, то сохраняем его и возвращаем, иначе загружаем описание из файла
            if( description != null )
            {
                // The file is loaded or created only to satisfy the call; the description passed
                // in then replaces the result, and Save writes it out.
                XmlFileStorer.LoadFromXmlFileOrCreateNew(PublicationDescriptorFile, out _publicationDescription );
                _publicationDescription = description;
            }
            else
                XmlFileStorer.LoadFromXmlFile( PublicationDescriptorFile, out _publicationDescription );

            // The sections and plugins folders sit under the root, so the same folder holds the
            // whole publication.
            _sections = new ReportSectionsManager( SectionsDirectory );
            _plugins = new SinglePublicationPluginsManager( PluginsDirectory );
        }

        /// <summary>
        /// Регистрирует информацию о разделе
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        private IReportSectionInfo RegisterSection( IReportSectionInfo section )
        {
            // The new section copies only the description, icon and text from the source; its
            // plugin list starts empty and is filled by BuildPublication.
            IReportSectionInfo createdSection = _sections.CreateSection( section.Id );

            createdSection.Description = section.Description;
            createdSection.Icon = section.Icon;
            createdSection.Text = section.Text;

            return createdSection;
        }

        /// <summary>
        /// Регистрирует плагин, если он новый
        /// </summary>
        /// <param name="pubLevel">Используемый уровень публикации, необходимый при регистрации плагина как нового</param>
        /// <param name="project"></param>
        private void RegisterPluginIfNew( IReportProjectInfo project, PublicationLevel pubLevel)
        {
            IPublicatedPluginInfo pluginInfo = _plugins.GetPublicatedPluginInfo( project.PluginId );
            // A plugin listed under several sections is registered once, the first time it is met.
            if( pluginInfo != null )
                return;

            _plugins.RegisterPublicatedPlugin( project, pubLevel );
        }

        /// <summary>
        /// Сохраняет все изменения, внесенные в информацию о публикации 
        /// </summary>
        private void Save()
        {
            // Nothing reaches disk until this call, so a build that throws partway leaves the
            // destination folder unsaved.
            _sections.Save();
            _plugins.Save();
            XmlFileStorer.SaveToXmlFile( PublicationDescriptorFile, _publicationDescription );
        }

        /// <summary>
        /// Инициализирует новую публикацию, в соответствии с указанными разделами и проектами
        /// </summary>
        /// <param name="description"></param>
        /// <param name="sections"></param>
        /// <param name="projects"></param>
        /// <param name="destinationDirectory"></param>
        /// <returns></returns>
        internal static SinglePublication BuildPublication( PublicationDescription description
            , ReportSectionsManager sections
            , ReportProjectsManager projects
            , string destinationDirectory)
        {
            // Defaults to Release, with test filtering off.
            return BuildPublication( description, sections, projects, destinationDirectory, PublicationLevel.Release );
        }

        /// <summary>
        /// Инициализирует новую публикацию, в соответствии с указанными разделами и проектами, и уровнем публикации
        /// Для каждого раздела в публикации, попадают только те плагины, которые имеют уровень публикации, 
        /// не меньше, чем запрошено в параметрах.
        /// Также, для каждого плагина выбирается последняя сборка, ДЛЯ УКАЗАННОГО УРОВНЯ публикации.
        /// </summary>
        /// <param name="description"></param>
        /// <param name="sections"></param>
        /// <param name="projects"></param>
        /// <param name="destinationDirectory"></param>
        /// <param name="pubLevel"></param>
        /// <returns></returns>
        internal static SinglePublication BuildPublication(PublicationDescription description
            , ReportSectionsManager sections
            , ReportProjectsManager projects
            , string destinationDirectory
            , PublicationLevel pubLevel )
        {
            return BuildPublication( description, sections, projects, destinationDirectory, pubLevel, false );
        }

        /// <summary>
        /// Инициализирует новую публикацию, в соответствии с указанными разделами и проектами, и уровнем публикации
        /// Для каждого раздела в публикации, попадают только те плагины, которые имеют уровень публикации, 
        /// не меньше, чем запрошено в параметрах.
        /// Также, для каждого плагина выбирается последняя сборка, ДЛЯ УКАЗАННОГО УРОВНЯ публикации.
        /// В дополнение к этому, при сборке тестовой публикации, добавляются только те плагины, для которых выбрано свойство IncludeForTest
        /// </summary>
        /// <param name="description"></param>
        /// <param name="sections"></param>
        /// <param name="projects"></param>
        /// <param name="destinationDirectory"></param>
        /// <param name="pubLevel"></param>
        /// <param name="forTestOnly"></param>
        /// <returns></returns>
        internal static SinglePublication BuildPublication(PublicationDescription description
            , ReportSectionsManager sections
            , ReportProjectsManager projects
            , string destinationDirectory
            , PublicationLevel pubLevel
            , bool forTestOnly)
        {
            if (description == null)
                throw new ArgumentNullException("description");
            if (sections == null)
                throw new ArgumentNullException("sections");
            if (projects == null)
                throw new ArgumentNullException("projects");
            // The destination must already exist; it is not created here.
            if (!Directory.Exists(destinationDirectory))
                throw new DirectoryNotFoundException(destinationDirectory);


            // The private constructor is used so that the given description replaces whatever file
            // the folder held.
            SinglePublication resultPublication = new SinglePublication(destinationDirectory, description);

            // Проверяем все разделы во входящем параметре. Только имеющие 
            // отметку выдачи включаем в сборку
            foreach(IReportSectionInfo sec in sections.GetReportSections())
            {
                // Sections whose tag has no extended info are skipped unless TryLoadFrom returns
                // an object with IncludeToPublication set.
                SectionExtendedInfo extInfo = XmlStorer<SectionExtendedInfo>.TryLoadFrom(sec.Tag);
                if(!extInfo.IncludeToPublication) 
                    continue;

                // Раздел создается только в случае, если хотя бы один плагин опубликован на уровне,
                // не ниже запрошенного
                IReportSectionInfo createdInfo=null;

                foreach( PluginIdentifier pluginId in sec.PluginIdentifiers )
                {
                    IReportProjectInfo projInfo = projects.GetReportProjectInfo( pluginId.Id);

                    // Если идентификатор задан неверно, то нужно об этом сообщить
                    if(projInfo==null)
                        throw new Exception("В списке зарегистрирован Id, который отсутствует в списке переданных проектов: "+pluginId.Id);

                    // Если публикация вся скрыта - нечего ее добавлять
                    if( forTestOnly && !projInfo.IncludeForTest )
                        continue;

                    // Если публикация скрыта на этом уровне
                    if(projInfo.PublicationLevel<pubLevel )
                        continue;

                    // Если сборка скрыта для данного уровня публикаций - тоже нечего добавлять
                    IReadonlyReportBuildInfo buildInfo = projInfo.GetLastBuildInfo(pubLevel);
                    // A project can pass the level check and still have no build for that level;
                    // it is skipped, and no empty section is created because of it.
                    if (buildInfo == null)
                        continue;

                    // Если публикация должна отобразиться, то отображаем,
                    // а также делаем все сопутствующие действия по регистрации публикации при необходимости
                    resultPublication.RegisterPluginIfNew( projInfo, pubLevel );
                    // The section is created lazily, on the first plugin that qualifies, so
                    // sections with no qualifying plugins do not appear in the publication.
                    if( createdInfo == null )
                        createdInfo = resultPublication.RegisterSection( sec );

                    // A copy of the identifier is added, so the source section's list is not
                    // shared with the publication.
                    createdInfo.PluginIdentifiers.Add( new PluginIdentifier( pluginId ) );
                }
            }

            resultPublication.Save();

            return resultPublication;
        }
    }
}
