/*
 * Reads and writes a publication packet: an archive holding an XML publication description, a
 * content archive, references info, a compiled references archive, a list of included plugin ids,
 * and one install archive per plugin in a Plugins folder. The constructor extracts the whole
 * packet into a temporary folder owned by the instance. Each getter then reads one file from that
 * folder, and any failure is rethrown as a damaged-packet exception. The static
 * MakePublicationFile goes the other way: it pulls the same pieces from a pair of publication
 * managers into a fresh temporary folder and packs that folder into the target file. Dispose
 * releases the temporary folder, so the getters only work before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ReportsDesign.Storage.PublicationManagers;
using ReportsDesign.Storage.Published;
using System.Xml.Serialization;
using ReportsDesign.Storage.Publications;
using ProjectFramework.References;
using PluginInterfaces;
using PluginSdk.Common;
using PluginSdk.Tools;
using PluginSdk.Persistance;
using ReportContentManaging.Tools;
using System.Diagnostics;
using System.Windows.Forms;


namespace ReportsDesign.Storage.FilePublication
{
	/// <summary>
	/// Реализация менеджера, работающего непосредственно с файлом печати
	/// </summary>
	public class FilePublicationManager :
		IPluginsPublicationManager,
		IReferencesPublicationManager,
		IDisposable
	{
		/// <summary>
		/// These names fix the layout inside the packet. MakePublicationFile writes these paths and
		/// the getters read them, so both sides must change together.
		/// </summary>
		private const string PublicationDescriptionFileName = "PublicationInfo.xml";
		private const string PublicationContentFileName = "PublicationContent.zip";

		private const string ReferencesInfoFileName = "ReferencesInfo.xml";
		private const string CompiledReferencesFileName = "References.zip";

		private const string PluginsDirName = "Plugins";
		private const string PacketsListFileName = "PacketsList.xml";


		/// <summary>
		/// Created along with the instance and holds the extracted packet for the instance's whole
		/// lifetime.
		/// </summary>
		private readonly TempDirectoryHolder _tmpDir = new TempDirectoryHolder();
		/// <summary>
		/// Cache for GetContainingPacketIdsList. It stays null until that method first loads the
		/// list.
		/// </summary>
		private List<string> _containingPacketsList;


		private static string getPublicationDescriptionFile( string baseDir )
		{
			return Path.Combine( baseDir, PublicationDescriptionFileName );
		}

		private static string getPublicationContentFile( string baseDir )
		{
			return Path.Combine( baseDir, PublicationContentFileName );
		}

		private static string getReferencesInfoFile( string baseDir )
		{
			return Path.Combine( baseDir, ReferencesInfoFileName );
		}

		private static string getCompiledReferencesFile( string baseDir )
		{
			return Path.Combine( baseDir, CompiledReferencesFileName );
		}

		private static string getPacketsListFile( string baseDir )
		{
			return Path.Combine( baseDir, PacketsListFileName );
		}

		/// <summary>
		/// Creates the Plugins subfolder as a side effect, which MakePublicationFile relies on
		/// before it writes each plugin file. The id goes straight into the file name: id "abc"
		/// gives Plugins/abc.zip.
		/// </summary>
		private static string getPluginFile( string baseDir, string pluginId )
		{
			string dir = Path.Combine( baseDir, PluginsDirName );
			FileSystemTools.CreateDirectoryIfNotExist( dir );
			return Path.Combine( dir, pluginId + ".zip" );
		}

		/// <summary>
		/// Any exception, including a write error on a caller's output stream, becomes the same
		/// generic damaged-packet exception, with the original kept as the inner exception.
		/// </summary>
		private static void wrapInvalidPacketOnError( MethodInvoker method )
		{
			try
			{
				method();
			}
			catch( Exception exc )
			{
				throw new Exception( "Файл пакета поврежден", exc );
			}
		}

		public FilePublicationManager( string publicationFile )
		{
			wrapInvalidPacketOnError( delegate()
			{
				// The whole archive is unpacked once, here. Every getter after this reads only
				// from the temp folder, which is removed at once if unpacking fails.
				try
				{
					PacketManager.ExtractPacketToFolder( publicationFile, _tmpDir.ToString() );
				}
				catch
				{
					_tmpDir.Dispose();
					throw;
				}
			} );
		}

		#region IPluginsPublicationManager Members

		public PublicationDescription GetPublicationDescription()
		{
			PublicationDescription ret = null;
			wrapInvalidPacketOnError( delegate()
			{
				XmlFileStorer.LoadFromXmlFile( getPublicationDescriptionFile( _tmpDir.ToString() ), out ret );
			} );
			return ret;
		}

		/// <summary>
		/// FileShare.Read lets other readers open the same extracted file at the same time.
		/// </summary>
		private static FileStream openFileReadOnly( string fileName )
		{
			return new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.Read );
		}
		
		public void GetPublicationContent( Stream outputStream )
		{
			wrapInvalidPacketOnError( delegate()
			{
				using( FileStream stream = openFileReadOnly( getPublicationContentFile( _tmpDir.ToString() ) ) )
				{
					FileSystemTools.CopyStream( stream, outputStream );
				}
			} );
		}

		public string[] GetContainingPacketIdsList()
		{
			if( _containingPacketsList == null )
				wrapInvalidPacketOnError( delegate()
				{
					XmlFileStorer.LoadFromXmlFile( getPacketsListFile( _tmpDir.ToString() ), out _containingPacketsList );
				} );

			// The list is read from disk only on the first call. Each call returns a new array, so
			// callers cannot change the cached list.
			return _containingPacketsList.ToArray();
		}

		public void GetPublicatedPluginInstallPacket( string pluginId, Stream outputStream )
		{
			string fileName = getPluginFile( _tmpDir.ToString(), pluginId );

			// This check runs outside the wrapper, so a missing plugin archive is reported with
			// its own message rather than as a damaged packet.
			if( !File.Exists( fileName ) )
				throw new Exception( "Установочный пакет для указанного плагина отсутствует" );

			wrapInvalidPacketOnError( delegate()
			{
				using( FileStream stream = openFileReadOnly( fileName ) )
				{
					FileSystemTools.CopyStream( stream, outputStream );
				}
			} );
		}

		#endregion

		#region IReferencesPublicationManager Members

		public CompiledReferenceInfo GetCurrentReferencesInfo()
		{
			CompiledReferenceInfo ret = null;
			wrapInvalidPacketOnError( delegate()
			{
				XmlFileStorer.LoadFromXmlFile( getReferencesInfoFile( _tmpDir.ToString() ), out ret );
			} );
			return ret;
		}

		public void GetCurrentCompiledReferencesPacket( Stream writeableStream )
		{
			wrapInvalidPacketOnError( delegate()
			{
				using( FileStream stream = openFileReadOnly( getCompiledReferencesFile( _tmpDir.ToString() ) ) )
				{
					FileSystemTools.CopyStream( stream, writeableStream );
				}
			} );
		}

		#endregion

		/// <summary>
		/// Extracts the given content archive into a second temporary folder and reads plugin ids
		/// through SinglePublication. A repeated id is traced and kept once, so plugins A, B, A
		/// give [A, B].
		/// </summary>
		private static List<string> getAllPluginIdsInPublication( string publicationFile )
		{
			List<string> ids = new List<string>();
			using( TempDirectoryHolder tmp = new TempDirectoryHolder() )
			{
				PacketManager.ExtractPacketToFolder( publicationFile, tmp.ToString() );
				SinglePublication pub = new SinglePublication( tmp.ToString() );
				foreach( IPublicatedPluginInfo pluginInfo in pub.GetPlugins() )
				{
					if( ids.Contains( pluginInfo.Id ) )
					{
						Trace.WriteLine( "Предупреждение: повтор идентификаторов плагинов в публикации" );
						continue;
					}
					ids.Add( pluginInfo.Id );
				}
			}
			return ids;
		}

		/// <summary>
		/// Упаковывает имеемые в менеджере плагинов и справочников данные в файл.
		/// </summary>
		public static void MakePublicationFile( string publicationFile, IPluginsPublicationManager pluginsPubMgr,
			IReferencesPublicationManager refsPubMgr, string[] pluginsToInclude )
		{
			if( String.IsNullOrEmpty( publicationFile ) )
				throw new ArgumentException(
						"Не указано имя файла для формирования пакета публикации", "publicationFile" );

			if( pluginsPubMgr == null )
				throw new ArgumentNullException( "pluginsPubMgr" );

			if( refsPubMgr == null )
				throw new ArgumentNullException( "refsPubMgr" );

			using( TempDirectoryHolder tmp = new TempDirectoryHolder() )
			{
				// Every file is created with FileMode.CreateNew in a freshly made temporary
				// folder. References info and its archive are written first, then the description
				// and content.
				XmlFileStorer.SaveToXmlFile( getReferencesInfoFile( tmp.ToString() ),
					refsPubMgr.GetCurrentReferencesInfo() );

				using( FileStream stream = new FileStream( getCompiledReferencesFile(
						tmp.ToString() ), FileMode.CreateNew ) )
				{
					refsPubMgr.GetCurrentCompiledReferencesPacket( stream );
				}

				XmlFileStorer.SaveToXmlFile( getPublicationDescriptionFile( tmp.ToString() ),
					pluginsPubMgr.GetPublicationDescription() );

				using( FileStream stream = new FileStream( getPublicationContentFile(
						tmp.ToString() ), FileMode.CreateNew ) )
				{
					pluginsPubMgr.GetPublicationContent( stream );
				}

				// The ids come from the content archive just written, so the request below is
				// checked against what the publication really contains.
				List<string> allPluginsIds = getAllPluginIdsInPublication(
						getPublicationContentFile( tmp.ToString() ) );

				// Null means include every plugin. A non-null list must be a subset, or the method
				// throws before anything is packed. An empty array passes and produces a packet
				// with no plugin archives.
				if( pluginsToInclude == null )
				{
					pluginsToInclude = allPluginsIds.ToArray();
				}
				else
				{
					foreach( string pid in pluginsToInclude )
					{
						if( !allPluginsIds.Contains( pid ) )
						{
							throw new Exception( "Плагин с идентификатором " + pid + " не входит в публикацию" );
						}
					}
				}

				XmlFileStorer.SaveToXmlFile( getPacketsListFile( tmp.ToString() ),
					new List<string>( pluginsToInclude ) );

				foreach( string pluginId in pluginsToInclude )
				{
					// A repeated id in pluginsToInclude would hit the already created file, and
					// CreateNew then throws.
					using( FileStream stream = new FileStream( getPluginFile(
							tmp.ToString(), pluginId ), FileMode.CreateNew ) )
					{
						pluginsPubMgr.GetPublicatedPluginInstallPacket( pluginId, stream );
					}
				}

				// Packing happens last and inside the using block, while the temporary folder
				// still exists. If any earlier step throws, this call never runs.
				PacketManager.MakePacketFromFolder( publicationFile, tmp.ToString() );
			}
		}

		public void Dispose()
		{
			_tmpDir.Dispose();
		}
	}
}
