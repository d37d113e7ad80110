using System;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Core;
using System.IO;

namespace ReportContentManaging.Tools
{
	/// <summary>
	/// Выполняет упаковку и распаковку пакетов (ZIP-архивов).
	/// </summary>
	public class PacketManager : IDisposable
	{
		/// <summary>
		/// Готовит класс для работы с ZIP-архивами.
		/// </summary>
		static PacketManager()
		{
			// The library's default code page is replaced only while it equals 1, so a value set
			// elsewhere is kept.
			if (ZipConstants.DefaultCodePage == 1)
				ZipConstants.DefaultCodePage = 866;
		}

		/// <summary>
		/// Распаковывает пакет в выходную папку.
		/// </summary>
		/// <param name="packetFile">Пакет.</param>
		/// <param name="targetDirectory">Выходная папка.</param>
		public static void ExtractPacketToFolder(string packetFile, string targetDirectory)
		{
			// A null filter extracts every entry; existing files are handled by FastZip's
			// defaults.
			FastZip fz = new FastZip();
			// extract all entries
			fz.ExtractZip(packetFile, targetDirectory, null);
		}

		/// <summary>
		/// Создаеть пакет на основе указанной папки.
		/// </summary>
		/// <param name="packetFile">Пакет.</param>
		/// <param name="directory">Папка.</param>
		public static void MakePacketFromFolder(string packetFile, string directory)
		{
			FastZip fz = new FastZip();
			// true adds subfolders recursively; a null filter includes every file.
			fz.CreateZip(packetFile, directory, true, null);
		}

		/// <summary>
		/// Текущий объект типа <see cref="ZipFile"/>.
		/// </summary>
		private readonly ZipFile _zip = null;

		/// <summary>
		/// Создает новый объект типа <see cref="PacketManager"/>.
		/// </summary>
		/// <param name="packetFile">ZIP-пакет.</param>
		public PacketManager(string packetFile)
		{
			// A missing file is created as a new archive; an existing one is opened for update,
			// not overwritten.
			if (!File.Exists(packetFile))
				_zip = ZipFile.Create(packetFile);
			else
				_zip = new ZipFile(packetFile);
			// Updates stay pending until Commit; disposing without Commit closes the archive
			// without them.
			_zip.BeginUpdate();
		}

		/// <summary>
		/// Добавляет элемент в пакет (без сохранения пакета).
		/// </summary>
		/// <param name="name">Имя файла в пакете.</param>
		/// <param name="stream">Поток с информацией об элементе.</param>
		public void AddElement(string name, Stream stream)
		{
			// The stream is read only when Commit writes the archive, so it must stay open and
			// positioned until then.
			_zip.Add(new StaticDS(stream), name);
		}

		/// <summary>
		/// Сохраняет поместившиеся в пакет элементы.
		/// </summary>
		public void Commit()
		{
			// Writes all added entries to the file in one step.
			_zip.CommitUpdate();
		}

		/// <summary>
		/// Освобождает ресурсы объекта.
		/// </summary>
		public void Dispose()
		{
			if (_zip != null)
			{
				_zip.Close();
			}
		}

		/// <summary>
		/// Wraps an already open stream as a data source; every request returns the same stream
		/// instance.
		/// </summary>
		private class StaticDS : IStaticDataSource
		{
			private readonly Stream _s;

			public StaticDS(Stream s)
			{
				_s = s;
			}

			public Stream GetSource()
			{
				return _s;
			}
		}
	}
}
