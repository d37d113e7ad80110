using System;
using BrendanGrant.Helpers.FileAssociation;

namespace InstallActions
{
	public class FileAssociater
	{
		/// <summary>
		/// Ассоциирует файл с приложением
		/// </summary>
		/// <param name="progPath">путь до приложения</param>
		/// <param name="extenstion">расширение файла</param>
		/// <param name="progId">ID, который будет ассоциирован с данным расширением файла</param>
		/// <param name="progDescription">описание расширения</param>
		/// <param name="iconIndex">индекс иконки в списке иконок</param>
		public static void AssociateFile(string progPath, string extenstion, string progId, string progDescription, int iconIndex)
		{
			FileAssociationInfo fai = new FileAssociationInfo(extenstion);
			// Both entries are removed first, so the call below never keeps an old entry and
			// always writes them anew.
			if (fai.Exists)
				fai.Delete();

			ProgramAssociationInfo pai = new ProgramAssociationInfo(progId);
			if (pai.Exists)
				pai.Delete();

			AssociateFileIfNeed(progPath, extenstion, progId, progDescription, iconIndex);
		}


		/// <summary>
		/// Ассоциирует файл с приложением, если ассоциирование отсутствует или неверно. 
		/// </summary>
		/// <param name="progPath">путь до приложения</param>
		/// <param name="extenstion">расширение файла</param>
		/// <param name="progId">ID, который будет ассоциирован с данным расширением файла</param>
		/// <param name="progDescription">описание расширения</param>
		/// <param name="iconIndex">индекс иконки в списке иконок</param>
		public static void AssociateFileIfNeed(string progPath, string extenstion, string progId, string progDescription, int iconIndex)
		{
			// Path and %1 are quoted so that paths with spaces stay whole, e.g. "C:\App\a.exe"
			// "%1".
			string progCommand = "\"" + progPath + "\" \"%1\"";
			string progVerb = "Open";

			FileAssociationInfo fai = new FileAssociationInfo(extenstion);

			if (fai.Exists)
			{
				bool recreateFai = true;
				// An extension bound to another ProgID is deleted and recreated for this one.
				if (fai.ProgID == progId)
					recreateFai = false;

				if (recreateFai)
					fai.Delete();
			}

			if (!fai.Exists)
			{
				fai.Create(progId);
				fai.PerceivedType = PerceivedTypes.None;
			}

			
			ProgramAssociationInfo pai = new ProgramAssociationInfo(progId);

			if (pai.Exists)
			{
				bool recreatePai = false;

				// Only the first verb is checked. Its name matches case-insensitively, while the
				// command, icon path and index must match exactly, or the ProgID entry is rebuilt.
				if (pai.Verbs.Length < 1)
					recreatePai = true;

				else if (
					!pai.Verbs[0].Name.Equals(progVerb, StringComparison.OrdinalIgnoreCase) ||
					pai.Verbs[0].Command != progCommand ||
					pai.DefaultIcon == null ||
					pai.DefaultIcon.Index != iconIndex ||
					pai.DefaultIcon.Path != progPath)

					recreatePai = true;

				if (recreatePai)
					pai.Delete();
			}

			if (!pai.Exists)
			{
				pai.Create(progDescription, new ProgramVerb(progVerb, progCommand));
				pai.DefaultIcon = new ProgramIcon(progPath, iconIndex);
			}
		}
	}
}
