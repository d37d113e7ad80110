/*
 * Keeps a registry of report projects and stores the list in an XML descriptor in a root
 * directory. Each project has its own folder there, holding a template archive, compiled packets
 * and backups. Create, remove, clone, import and compile each change the in-memory keyed list
 * first and then call Save, so the descriptor follows. Compiling checks the project's items for
 * errors and writes the version and descriptions into the template. It then assembles the
 * template, work-control modules, icon and manifest in a temporary folder and zips them into the
 * project's compiled folder. Install and uninstall events from the shared work-controls manager
 * either mark the report items of that control type or block the uninstall.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ProjectFramework.Common;
using ProjectFramework.LinkedFiles;
using PluginSdk.Tools;
using ReportContentManaging.Report;
using ReportContentManaging.Tools;
using ReportPluginInstall;
using ReportPluginInstall.BuildInfo;
using ReportPluginInstall.WorkControlsInfo;
using ReportsDesign.Exceptions;
using ReportsDesign.Storage.WorkControls;
using PluginSdk.Persistance;

namespace ReportsDesign.Storage.ReportProject
{
    public class ReportProjectsManager
    {
        private const string ImagesDirName = "Icons";
        private const string ReportProjectTemplateFileName = "ReportTemplate.zip";
        /// <summary>
        /// Added after a dot, so compiled packets end in ".rpi.zip". The free-name check in
        /// GetFreeCompiledFileName tests candidates with the same suffix.
        /// </summary>
        private const string ReportPacketFileExt = "rpi.zip";
        private const string DescriptorFileName = "ReportProjects.xml";

        private const string ReportCompiledReportsDirectoryName = "CompiledReports";

        /// <summary>
        /// Header line put above each build's description when descriptions are chained; {0} takes
        /// the build version.
        /// </summary>
        private const string BuildDescriptionDelimerStr = "*** {0} ****";

        /// <summary>
        /// Entry names inside an exported project packet: the serialized project info and the
        /// copied template archive; export and import both depend on them.
        /// </summary>
        private const string ProjectPacketProjectInfoFileName = "ProjectInfo.xml";
        private const string ProjectPacketTemplateFileName = "template.zip";

        private const string ProjectBackupsFolderName = "Backups";

        public string ReportProjectsDirectory
        {
            get
            {
                // Creates the root folder on every read, so callers can build paths under it
                // without checking first.
                FileSystemTools.CreateDirectoryIfNotExist(_reportProjectsDirectory);
                return _reportProjectsDirectory;
            }
        }

        /// <summary>
        /// Goes through ReportProjectsDirectory, so loading or saving the descriptor creates the
        /// root folder first.
        /// </summary>
        private string _descriptorFile { get { return Path.Combine(ReportProjectsDirectory, DescriptorFileName); } }

        /// <summary>
        /// Uses the field directly rather than the property, so this path alone does not create the
        /// root folder.
        /// </summary>
        private string _imagesDir { get { return Path.Combine(_reportProjectsDirectory,ImagesDirName); } }

        private readonly WorkControlsManager _workControlsManager;
        private readonly LinkedImagesManager _linkedImages;
        private readonly string _reportProjectsDirectory;
        /// <summary>
        /// Looked up by the id that CreateReportProject stores as PluginId; its add and remove
        /// events keep each item's ImagesManager in step.
        /// </summary>
        private KeyedList<ReportProjectInfo> _reportProjects;

        public ReportProjectsManager(string reportProjectsDirectory, WorkControlsManager workControlsManager)
        {
            _reportProjectsDirectory = reportProjectsDirectory;
            _workControlsManager = workControlsManager;
            // The images manager must exist before LoadReportProjectsInfo runs, because loading
            // hands it to every stored project.
            _linkedImages=new FolderLinkedImagesManager(_imagesDir);
            LoadReportProjectsInfo();
            // Subscribed after loading, so the handlers, which walk _reportProjects, never find it
            // unset.
            _workControlsManager.WorkControlInstalled += WorkControlInstalled;
            _workControlsManager.WorkControlUninstalling += WorkControlUninstalling;
        }

        private void LoadReportProjectsInfo()
        {
            // The add and remove handlers are attached only after loading, so projects read from
            // the file raise no ItemAdded. The loop below gives them the images manager instead.
            XmlFileStorer.LoadFromXmlFileOrCreateNew(_descriptorFile, out _reportProjects);
            _reportProjects.ItemAdded += ReportProjectAdded;
            _reportProjects.ItemRemoving += ReportProjectRemoving;

            foreach (ReportProjectInfo rpi in _reportProjects)
            {
                rpi.ImagesManager = _linkedImages;
            }
        }

        /// <summary>
        /// Detaches the shared images folder from a project as it leaves the list.
        /// </summary>
        private static void ReportProjectRemoving(KeyedList<ReportProjectInfo> sender, KeyedListChangedEventArgs<ReportProjectInfo> e)
        {
            e.Item.ImagesManager = null;
        }

        private void ReportProjectAdded(KeyedList<ReportProjectInfo> sender, KeyedListChangedEventArgs<ReportProjectInfo> e)
        {
            e.Item.ImagesManager = _linkedImages;
        }

        public event ElementInstalledDelegate<IReportProjectInfo> ProjectCreated;
        public event ElementUninstallingDelegate<IReportProjectInfo> ProjectRemoving;

        private void FireProjectCreated(IReportProjectInfo element)
        {
            if (ProjectCreated!=null)
                ProjectCreated(this, new ElementInstalledEventArgs<IReportProjectInfo>(element, null));
        }
        private void FireProjectRemoving(IReportProjectInfo element)
        {
            if (ProjectRemoving != null)
                ProjectRemoving(this, new ElementUninstallingEventArgs<IReportProjectInfo>(element));
        }

        /// <summary>
        /// Every public operation on an existing project calls this first, so an unknown id fails
        /// here with a general Exception before any file work starts.
        /// </summary>
        private void CheckPluginIdExist(string reportId)
        {
            if (!_reportProjects.ContainsId(reportId))           
                throw new Exception("Проект с таким идентификатором не зарегистрирован: "+reportId);
        }
        
        private string GetReportProjectDirectory(string dirName)
        {
            return Path.Combine(ReportProjectsDirectory, dirName);
        }
        private string GetReportProjectTemplateFile(string dirName)
        {
            return Path.Combine(GetReportProjectDirectory(dirName), ReportProjectTemplateFileName);
        }

        private delegate void ReportItemExtendedInfoVisitor(ReportItemExtendedInfo element);

        /// <summary>
        /// Depth-first walk that visits the parent before its children; the recursion is as deep as
        /// the item tree.
        /// </summary>
        private void VisitAllElementWithSubElements(ReportItemExtendedInfo element,ReportItemExtendedInfoVisitor visitor)
        {
            visitor(element);
            foreach (ReportItemExtendedInfo child in element.ChildNodes)
            {
                VisitAllElementWithSubElements(child, visitor);
            }
        }
        private void VisitAllReportElements(IReportProjectInfo rpi,
                                               ReportItemExtendedInfoVisitor visitor)
        {
            foreach (ReportItemExtendedInfo element in rpi.ExtendedItems)
            {
                VisitAllElementWithSubElements(element, visitor);
            }
        }
        /// <summary>
        /// Same walk as VisitAllReportElements, but across every registered project.
        /// </summary>
        private void VisitAllReportsElements(ReportItemExtendedInfoVisitor visitor)
        {
            foreach (ReportProjectInfo rpi in _reportProjects)
            {
                foreach (ReportItemExtendedInfo element in rpi.ExtendedItems)
                {
                    VisitAllElementWithSubElements(element, visitor);
                }
            }
        }
               

        public IReportProjectInfo CreateReportProject(string reportId)
        {
            // The folder name comes from the id with characters the file system rejects cleaned
            // out. GetUniqueName is given a check for existing folders, so ids that clean to the
            // same text get separate folders.
            ReportProjectInfo rpi=new ReportProjectInfo{PluginId=reportId};
            rpi.DirectoryName = CommonTools.GetUniqueName(
                FileSystemTools.GetCleanFileSystemEntryName(reportId), 
                name => Directory.Exists(GetReportProjectDirectory(name)));


            // Only the folder is created here; no template file is written by this method.
            Directory.CreateDirectory(GetReportProjectDirectory(rpi.DirectoryName));

            // The project is added and saved before ProjectCreated fires, so handlers see it
            // registered and persisted.
            _reportProjects.Add(rpi);
            Save();
            FireProjectCreated(rpi);
            return rpi;
        }

        /// <summary>
        /// Opens a new content manager on the project's template file; callers such as
        /// CompileWriteTemplateFileBuildInfo dispose it with using.
        /// </summary>
        public ReportContentManager GetReportContentManager(string reportId)
        {
            CheckPluginIdExist(reportId);
            return new ReportContentManager(GetReportProjectTemplateFile(_reportProjects[reportId].DirectoryName));
        }

        public void RemoveReportProject(string reportId)
        {
            CheckPluginIdExist(reportId);
            // Fired before removal, so handlers still find the project registered. The project
            // folder on disk is not touched.
            FireProjectRemoving(_reportProjects[reportId]);
            _reportProjects.RemoveById(reportId);
            Save();
        }



        /// <summary>
        /// Writes both flags on every matching item in all projects, false included. A reinstall
        /// that needs no redesign therefore clears an earlier HasErrors.
        /// </summary>
        private void SetReportsElementsStatus(string typeIdentifier, bool recompile, bool redesign)
        {
            VisitAllReportsElements(
                item =>
                    {
                        if (item.TypeId == typeIdentifier)
                        {
                            item.HasErrors = redesign;
                            item.NeedRecompilation = recompile;
                        }
                    });
        }

        private string GetReportCompiledProjectsDirectory(string dirName)
        {
            string ret = Path.Combine(GetReportProjectDirectory(dirName), ReportCompiledReportsDirectoryName);
            // The CompiledReports subfolder is created on demand, so compiled-file paths built
            // from here always have an existing parent.
            FileSystemTools.CreateDirectoryIfNotExist(ret);
            return ret;
        }
        private string GetReportCompiledProjectFile(string dirName, string fileName)
        {
            return Path.Combine(GetReportCompiledProjectsDirectory(dirName), fileName);
        }

        private string GetFreeCompiledFileName(string dirName, ReportBuildInfo buildInfo)
        {
            // The base name is the build date as yyyy-MM-dd, then "-v" and BuildVersionStr. Each
            // candidate is tested with ".rpi.zip" appended, and the same suffix is added to the
            // chosen name.
            return CommonTools.GetUniqueName(
                buildInfo.BuildDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)+"-v" + 
                    buildInfo.BuildVersionStr,
                    (name) =>  File.Exists(GetReportCompiledProjectFile(dirName, name) + "." + ReportPacketFileExt)) + "." + ReportPacketFileExt;
        }

        /// <summary>
        /// Collects each distinct TypeId whose work control the manager knows and marks
        /// PutModulesToPacket, in first-visit order. Types the manager returns null for are
        /// skipped.
        /// </summary>
        private List<String> GetWorkControlIdsToInclude(IReportProjectInfo reportInfo)
        {
            List<String> WorkControlIdsToInclude = new List<string>();
            ReportItemExtendedInfoVisitor visitor = node =>
                                                        {
                                                            IWorkControlInfo workControlInfo =
                                                                _workControlsManager.GetWorkControlInfo(node.TypeId);
                                                            //null - если элемент другого плагина
                                                            if (workControlInfo != null && workControlInfo.PutModulesToPacket && !WorkControlIdsToInclude.Contains(node.TypeId))
                                                                WorkControlIdsToInclude.Add(node.TypeId);
                                                        };
            foreach (ReportItemExtendedInfo eri in reportInfo.ExtendedItems)
            {
                VisitAllElementWithSubElements(eri, visitor);
            }
            return WorkControlIdsToInclude;
        }

        /// <summary>
        /// Collects every erroneous item before throwing, so the exception lists all of them, not
        /// just the first.
        /// </summary>
        private void CompileCheckProjectHasNoErrors(ReportProjectInfo rpi)
        {
            List<ReportItemExtendedInfo> nodesWithError = new List<ReportItemExtendedInfo>();
            VisitAllReportElements(rpi, node =>
            {
                if (node.HasErrors)
                    nodesWithError.Add(node);
            } );

            if (nodesWithError.Count > 0)            
                throw new ElementsWithErrorInProjectException(nodesWithError.ToArray());            
        }

        /// <summary>
        /// Writes plugin metadata into the template and also changes buildInfo, filling in its
        /// version and rewriting its description. Later compile steps read those values.
        /// </summary>
        private void CompileWriteTemplateFileBuildInfo(ReportProjectInfo rpi, ReportBuildInfo buildInfo, bool includePreviousBuildDescriptions)
        {
            using (ReportContentManager cm = GetReportContentManager(rpi.PluginId))
            {
                //пишем информацию о плагине в файл шаблона
                cm.ReportSystemInfo.PluginId = rpi.PluginId;
                cm.ReportSystemInfo.PluginShortDescription = rpi.ShortDescription;
                cm.ReportSystemInfo.PluginFullDescription = rpi.FullDescription;
                cm.ReportSystemInfo.AcceptEmbeddedOnly = rpi.AcceptEmbeddedOnly;

                //генерируем версию плагина кз версии, которая была в предыдущем проекте, если нужно
                //и если её нет в buildInfo
                if (buildInfo.BuildVersion == null)
                {
                    Version v = rpi.LastBuildInfo == null ? new Version(1, 0, 0, 0) : rpi.LastBuildInfo.BuildVersion;
                    buildInfo.BuildVersion = new Version(v.Major, v.Minor, v.Build + 1, v.Revision);
                }
                cm.ReportSystemInfo.PluginVersion = buildInfo.BuildVersion;

                //добавляем в описание билда описания всех предыдущих билдов
                if (includePreviousBuildDescriptions)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine(string.Format(BuildDescriptionDelimerStr, buildInfo.BuildVersion));

                    // Trims line breaks, spaces and tabs from both ends. A description that is
                    // blank after trimming gets the placeholder.
                    string newDescr =
                        buildInfo.BuildDescription.Trim(new[]{'\r','\n',' ','\t'});
                    if (string.IsNullOrEmpty(newDescr))
                        newDescr = "<нет>";

                    sb.AppendLine(newDescr);
                    sb.AppendLine();

                    if (rpi.LastBuildInfo != null)
                        sb.Append(rpi.LastBuildInfo.BuildDescription);

                    buildInfo.BuildDescription = sb.ToString();
                }

            }
        }

        private void CompileCopyTemplateFileTo(ReportProjectInfo rpi, string dirPath)
        {
            // No overwrite is asked for; the target sits in a fresh temporary folder.
            File.Copy(GetReportProjectTemplateFile(rpi.DirectoryName), PluginPacketInfo.GetPluginTemplateFile(dirPath));
        }

        private ReportWorkControls CompilePrepareWorkControlsModules(ReportProjectInfo rpi, string baseDir, bool ignoreErrors)
        {
            ReportWorkControls ret = new ReportWorkControls();

            // The modules folder is created even when no work control qualifies, so the packet
            // layout stays the same.
            string dir = PluginPacketInfo.GetPluginModulesDirectory(baseDir);
            Directory.CreateDirectory(dir);
            //копируем модули для слоя отображения, информацию о них записываем в манифест
            foreach (string workControlId in GetWorkControlIdsToInclude(rpi))
            {
                this._workControlsManager.CopyWorkControlModulesToDirectory(workControlId, dir, ignoreErrors);
                // Cannot be null here, because GetWorkControlIdsToInclude only returns ids the
                // manager knows.
                IWorkControlInfo workControlInfo = _workControlsManager.GetWorkControlInfo(workControlId);
                ReportWorkControlInfo rwci = new ReportWorkControlInfo();
                rwci.TypeIdentifier = workControlInfo.TypeIdentifier;
                rwci.CompositionProviderType = workControlInfo.CompositionProviderType;
                rwci.AssemblyFileName = workControlInfo.AssemblyFileName;
                rwci.ClassName = workControlInfo.ClassName;

                ret.WorkControls.Add(rwci);
            }
            return ret;
        }

        private static string CompileWritePluginIcon(ReportProjectInfo rpi, string baseDir)
        {
            string dir = PluginPacketInfo.GetDataDirectory(baseDir);
            Directory.CreateDirectory(dir);
            // Stays null when the project has no icon, and that null goes into the manifest's
            // IconFile.
            string iconFile = null;
            if (rpi.Icon != null)
            {
                iconFile = "Plugin.png";
                rpi.Icon.Save(Path.Combine(dir, iconFile), ImageFormat.Png);
            }
            return iconFile;
        }

        private static PluginPacketInfo CompileGetPacketInfo(ReportProjectInfo rpi, string iconFile, ReportBuildInfo buildInfo, ReportWorkControls rwc)
        {
            //информация о плагине
            return new PluginPacketInfo
                       {
                           PluginId = rpi.PluginId,
                           IconFile = iconFile,
                           Text = rpi.ShortDescription,
                           Description = rpi.FullDescription,
                           RequiredHostVersion = rpi.RequiredHostVersion,
                           BuildInfo = buildInfo,
                           WorkControls = rwc
                       };
        }

        public void CompileProject(string reportId, ReportBuildInfo buildInfo)
        {
            // Defaults: previous build descriptions are chained in, and compilation stops on items
            // with errors.
            CompileProject(reportId, buildInfo, true, false);
        }
        public void CompileProject(string reportId, ReportBuildInfo buildInfo, bool includePreviousBuildDescriptions, bool ignoreErrors)
        {
            if (string.IsNullOrEmpty(reportId)) throw new ArgumentException("Пустой идентификатор отчета", "reportId");
            if (buildInfo == null) throw new ArgumentNullException("buildInfo");

            CheckPluginIdExist(reportId);

            ReportProjectInfo rpi = _reportProjects[reportId];
            // Saved before any check, so the descriptor holds the current edits even if
            // compilation fails afterwards.
            Save();

            // ignoreErrors both skips the item check and is passed on to the module copy.
            if (!ignoreErrors)
                CompileCheckProjectHasNoErrors(rpi);

            CompileWriteTemplateFileBuildInfo(rpi,buildInfo, includePreviousBuildDescriptions);

            // Uses the version CompileWriteTemplateFileBuildInfo has just filled in, so an
            // auto-incremented version is recorded too.
            if (buildInfo.IsMinSupportedVersion)
            {
                rpi.MinSupportedVersion = buildInfo.BuildVersion;
            }

            // The temporary folder holds the packet contents only for this block and is released
            // when the block ends.
            using (TempDirectoryHolder tmp = new TempDirectoryHolder())
            {

                CompileCopyTemplateFileTo(rpi, tmp.DirectoryPath);
                ReportWorkControls rwc = CompilePrepareWorkControlsModules(rpi, tmp.DirectoryPath, ignoreErrors);
                string iconFile = CompileWritePluginIcon(rpi, tmp.DirectoryPath);
                PluginPacketInfo ppi = CompileGetPacketInfo(rpi,iconFile,buildInfo,rwc);

                //генерация манифеста
                ppi.SaveToDirectory(tmp.DirectoryPath);

                //запись файлов в пакет


                ReportBuildFileInfo rbi = new ReportBuildFileInfo(buildInfo);
                // The name is chosen inside the project's CompiledReports folder, so earlier
                // packets are never overwritten.
                rbi.CompiledFileName = GetFreeCompiledFileName(rpi.DirectoryName, buildInfo);
                ReportContentManaging.Tools.PacketManager.MakePacketFromFolder(
                    GetReportCompiledProjectFile(rpi.DirectoryName, rbi.CompiledFileName),
                            tmp.DirectoryPath);
                // The build is registered and saved only after the packet file is made. If packet
                // creation throws, no build entry is added, but changes made earlier to rpi and
                // buildInfo stay in memory.
                rpi.RegisterBuild(rbi);
                Save();
            }
        }


        public void CopyCompiledReportFileTo(string destFile, string reportId)
        {
            // The int literal 0 binds to the int overload, so this copies the build at index 0 of
            // ProjectBuilds.
            CopyCompiledReportFileTo(destFile, reportId, 0);
        }

        private int getPublicationLevelBuildIndex(PublicationLevel pubLevel, string reportId)
        {
            // Returns the first build whose level is at or above the requested one, or -1 when
            // none is. Example: if builds 0, 1 and 2 are below, at and above the requested level,
            // the result is 1.
            int buildIndex = -1;
            ReportProjectInfo rpi = _reportProjects[reportId];
            for (int i=0; i<rpi.ProjectBuilds.Count; i++)
            {
                PublicationLevel buildPubLevel = rpi.ProjectBuilds[i].PublicationLevel;
                if (buildPubLevel < pubLevel)
                    continue;
                buildIndex = i;
                break;
            }
            return buildIndex;
        }

        public void CopyCompiledReportFileTo(string destFile, string reportId, PublicationLevel pubLevel)
        {
            CopyCompiledReportFileTo(destFile, reportId, getPublicationLevelBuildIndex(pubLevel, reportId));
        }
        
        /// <summary>
        /// The index goes straight into ProjectBuilds, so an index out of range throws. File.Copy
        /// is called without overwrite, so an existing destFile also throws.
        /// </summary>
        public void CopyCompiledReportFileTo(string destFile, string reportId, int buildIndex)
        {
            CheckPluginIdExist(reportId);
            ReportProjectInfo rpi = _reportProjects[reportId];
            string compiledFileName = rpi.ProjectBuilds[buildIndex].CompiledFileName;
            File.Copy(GetReportCompiledProjectFile(rpi.DirectoryName, compiledFileName), destFile);
        }

        private List<ReportItemExtendedInfo> GetItemsWithType(string typeIdentifier)
        {
            List<ReportItemExtendedInfo> ret = new List<ReportItemExtendedInfo>();
            VisitAllReportsElements(item =>
                                      {
                                          if (item.TypeId == typeIdentifier)
                                          {
                                              ret.Add(item);
                                          }
                                      });
            return ret;
        }
        private void WorkControlInstalled(object sender, ElementInstalledEventArgs<IWorkControlInfo> e)
        {
            // Recompilation is needed when the new or the replaced control puts modules into
            // packets, because compiled packets contain copies of those modules.
            bool recompile = e.Element.PutModulesToPacket ||
                            (e.ReplacedElement != null && e.ReplacedElement.PutModulesToPacket);
            bool redesign = e.Element.MustBeDesigned;
            SetReportsElementsStatus(e.Element.TypeIdentifier, recompile,redesign);
        }
        /// <summary>
        /// Blocks the uninstall by throwing while any item in any project still uses the type;
        /// nothing is changed in that case.
        /// </summary>
        private void WorkControlUninstalling(object sender, ElementUninstallingEventArgs<IWorkControlInfo> e)
        {            
                var items = GetItemsWithType(e.Element.TypeIdentifier);
                if (items.Count > 0)
                    throw new WorkControlHasLinkedReportItemsException(items.ToArray());                            
        }
        public List<IReportProjectInfo> GetReportProjects()
        {
            return Tools.ElementsToList<ReportProjectInfo, IReportProjectInfo>(_reportProjects);
        }

        public IReportProjectInfo GetReportProjectInfo(string projectId)
        {
            return Tools.GetElementInfo<ReportProjectInfo,IReportProjectInfo>(projectId,_reportProjects);
        }

        /// <summary>
        /// Writes the whole keyed list; every operation that changes projects ends by calling this.
        /// </summary>
        public void Save()
        {
            XmlFileStorer.SaveToXmlFile(_descriptorFile, _reportProjects);
        }

        public IReportProjectInfo CloneProject(string reportId, string newReportId, string descriptionPrefix)
        {
            CheckPluginIdExist(reportId);

            ReportProjectInfo rpi = _reportProjects[reportId];
            
            // Goes through CreateReportProject, so ProjectCreated fires and the clone is saved
            // before any fields are copied into it.
            CreateReportProject(newReportId);
            ReportProjectInfo trpi = _reportProjects[newReportId];
            trpi.ShortDescription = descriptionPrefix + rpi.ShortDescription;
            trpi.Icon = rpi.Icon;
            trpi.FullDescription = rpi.FullDescription;
            trpi.RequiredHostVersion = rpi.RequiredHostVersion;

            foreach (ReportItemExtendedInfo rei in rpi.ExtendedItems)
            {
                // Each item is copied with ReportItemExtendedInfo's copy constructor, so the clone
                // gets its own item objects. Build history and MinSupportedVersion are not copied.
                trpi.ExtendedItems.Add(new ReportItemExtendedInfo(rei));                
            }
            // Overwrite is on, so the clone's template is replaced by the source's template.
            File.Copy(
                GetReportProjectTemplateFile(rpi.DirectoryName),
                GetReportProjectTemplateFile(trpi.DirectoryName),
                true);
            trpi.SetNeedRebuild();
            Save();

            return trpi;
        }

        private string GetProjectBackupsFolder(string dirName)
        {
            string path=Path.Combine(GetReportProjectDirectory(dirName), ProjectBackupsFolderName);
            // The Backups subfolder is created on demand.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        public void ExportProject(string pluginId, string projectPacketFile)
        {
            CheckPluginIdExist(pluginId);

            ReportProjectInfo thisRpi = _reportProjects[pluginId];

            using (TempDirectoryHolder tmp = new TempDirectoryHolder())
            {
                // A fresh info object carries only the id, descriptions, icon and items, so build
                // history and the folder name stay out of the packet.
                ReportProjectInfo rpi = new ReportProjectInfo();
                rpi.PluginId = pluginId;
                // Points linked images at the temporary folder instead of the shared Icons folder
                // while the packet is built.
                rpi.ImagesManager = new FolderLinkedImagesManager(tmp.ToString());
                rpi.ShortDescription = thisRpi.ShortDescription;
                rpi.Icon = thisRpi.Icon;
                rpi.FullDescription = thisRpi.FullDescription;
                foreach (ReportItemExtendedInfo rei in thisRpi.ExtendedItems)
                {
                    rpi.ExtendedItems.Add(new ReportItemExtendedInfo(rei));
                }
                XmlFileStorer.SaveToXmlFile(Path.Combine(tmp.ToString(), ProjectPacketProjectInfoFileName), rpi);

                File.Copy(GetReportProjectTemplateFile(thisRpi.DirectoryName),
                    Path.Combine(tmp.ToString(), ProjectPacketTemplateFileName), true);

                PacketManager.MakePacketFromFolder(projectPacketFile, tmp.ToString());

            }

        }

        /// <summary>
        /// Extracts the whole packet only to read the id, so a caller can check for a clash before
        /// calling ImportProject.
        /// </summary>
        public string GetPluginIdFromProjectPacketFile(string projectPacketFile)
        {
            using (TempDirectoryHolder tmp = new TempDirectoryHolder())
            {
                PacketManager.ExtractPacketToFolder(projectPacketFile, tmp.DirectoryPath);
                ReportProjectInfo rpi;
                XmlFileStorer.LoadFromXmlFile(Path.Combine(tmp.ToString(), ProjectPacketProjectInfoFileName), out rpi);
                return rpi.PluginId;
            }
        }

        public void ImportProject(string projectPacketFile)
        {
            using (TempDirectoryHolder tmp = new TempDirectoryHolder())
            {
                PacketManager.ExtractPacketToFolder(projectPacketFile, tmp.DirectoryPath);
                ReportProjectInfo rpi;
                XmlFileStorer.LoadFromXmlFile(Path.Combine(tmp.ToString(), ProjectPacketProjectInfoFileName), out rpi);                
                // Points the imported info's linked images at the extracted folder before its Icon
                // is read below.
                rpi.ImagesManager = new FolderLinkedImagesManager(tmp.ToString());

                // An empty id is rejected before anything is created or backed up.
                if (string.IsNullOrEmpty(rpi.PluginId)) throw new Exception("Нельзя импортировать проект с пустым PluginId");

                ReportProjectInfo thisRpi;
                // For an id that already exists, the current state is first exported into the
                // project's Backups folder under a free "backup" name, then overwritten.
                if (_reportProjects.ContainsId(rpi.PluginId))
                {
                    thisRpi = _reportProjects[rpi.PluginId];
                    string backupFileName = FileSystemTools.GetFreeFileName(
                        GetProjectBackupsFolder(thisRpi.DirectoryName), "backup", ".zip");

                    ExportProject(rpi.PluginId, 
                        Path.Combine(GetProjectBackupsFolder(thisRpi.DirectoryName), backupFileName));
                    
                }
                else
                {
                    // For a new id, CreateReportProject makes the folder, registers the project,
                    // saves, and raises ProjectCreated before the imported data is copied in.
                    CreateReportProject(rpi.PluginId);
                    thisRpi = _reportProjects[rpi.PluginId];
                }
                thisRpi.ShortDescription = rpi.ShortDescription;
                thisRpi.Icon = rpi.Icon;
                thisRpi.FullDescription = rpi.FullDescription;
                // Items are replaced, not merged: the old list is cleared and the packet's items
                // are copied in one by one.
                thisRpi.ExtendedItems.Clear();
                foreach (ReportItemExtendedInfo rei in rpi.ExtendedItems)
                {
                    thisRpi.ExtendedItems.Add(new ReportItemExtendedInfo(rei));
                }

                // Overwrite is on, so the packet's template replaces any existing one; Save then
                // persists the updated descriptor.
                File.Copy(Path.Combine(tmp.ToString(), ProjectPacketTemplateFileName),
                    GetReportProjectTemplateFile(thisRpi.DirectoryName), true);

                Save();
            }
        }
    }
}
