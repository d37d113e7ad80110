/*
 * Groups reference storage under one base directory: a ReferenceProject in its ReferencesProject
 * subfolder, and a CompiledReferencesManager over CompiledReferences that is handed that same
 * project. The constructor creates the base directory before either object is built. The project
 * must be constructed before the compiled manager, because the compiled manager receives it.
 */
using System.IO;
using PluginSdk.Persistance;
using ProjectFramework.References;

namespace ReportsDesign.Storage.References
{
	public class ReferencesManager 
	{
		private const string ReferencesProjectDirectoryName = "ReferencesProject";
		private const string CompiledReferencesDirectoryName = "CompiledReferences";

		private readonly string _baseDirectory;
		private readonly ReferenceProject _project;
		private readonly CompiledReferencesManager _compiledManager;

		private string ReferencesProjectDirectory { get { return Path.Combine(_baseDirectory, ReferencesProjectDirectoryName); } }
		private string CompiledReferencesDirectory { get { return Path.Combine(_baseDirectory, CompiledReferencesDirectoryName); } }

		public string BaseDirectory { get {return _baseDirectory;} }

		public ReferencesManager(string baseDirectory)
		{
			_baseDirectory = baseDirectory;
			FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
			_project = new ReferenceProject(ReferencesProjectDirectory);
			_compiledManager = new CompiledReferencesManager(CompiledReferencesDirectory, _project);
		}

		public ReferenceProject Project { get { return _project; } }
		public CompiledReferencesManager CompiledManager { get { return _compiledManager; } }
	}
}
