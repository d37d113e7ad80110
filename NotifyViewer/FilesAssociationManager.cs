/*
 * Registers the running executable as the handler for notify files. First it makes sure the file
 * extension points to the expected ProgID. Then it makes sure that ProgID has an Open verb that
 * launches this executable with the file path, and an icon taken from the same executable. Each of
 * the two entries is compared first and deleted only when it differs, then created if missing, so
 * repeated calls leave a matching registration untouched. TryAssociateFilesIfNeed wraps the whole
 * job so that any failure only reaches the trace output.
 */
using System;
using BrendanGrant.Helpers.FileAssociation;
using System.Reflection;
using System.Diagnostics;
using ReportsClientHost.Common;

namespace NotifyViewer
{
    public static class FilesAssociationManager
    {
        private static void AssociateFileIfNeed(string extenstion, string progId, string progDescription, int iconIndex)
        {
            const string openVerb="Open";
            string executingPath = Assembly.GetExecutingAssembly().Location;
            // Both the executable path and %1 are quoted so a path with spaces stays a single
            // argument: C:\My Apps\NotifyViewer.exe becomes "C:\My Apps\NotifyViewer.exe" "%1",
            // and the shell replaces %1 with the opened file's path.
            string command = "\"" + executingPath + "\" \"%1\"";


            FileAssociationInfo reportAssociation = new FileAssociationInfo(extenstion);
            if (reportAssociation.Exists)
            {
                bool needChange = true;
                if (reportAssociation.ProgID == progId)
                    needChange = false;

                if (needChange)
                    reportAssociation.Delete();
            }
            // Exists is checked again because the block above may have just deleted the
            // association; a missing one is recreated under progId.
            if (!reportAssociation.Exists)
            {
                reportAssociation.Create(progId);
                reportAssociation.PerceivedType = PerceivedTypes.None;
            }

            // After the steps above the association's ProgID equals progId, so this reads the
            // program entry that the extension now points to.
            ProgramAssociationInfo reportProgAssociation = new ProgramAssociationInfo(reportAssociation.ProgID);

            if (reportProgAssociation.Exists)
            {
                bool needChange = false;
                // The program entry is rebuilt when it has no verbs, when its first verb is not
                // Open (case ignored), when that verb's command differs, or when the icon is
                // absent or has another index or path; only Verbs[0] is compared.
                if (reportProgAssociation.Verbs.Length == 0)
                    needChange = true;
                else
                {
                    if (!reportProgAssociation.Verbs[0].Name.Equals(openVerb, StringComparison.OrdinalIgnoreCase))
                        needChange = true;
                    if (reportProgAssociation.Verbs[0].Command != command)
                        needChange = true;
                    if (reportProgAssociation.DefaultIcon == null)
                        needChange = true;
                    else
                    {
                        if (reportProgAssociation.DefaultIcon.Index != iconIndex)
                            needChange = true;
                        if (reportProgAssociation.DefaultIcon.Path != executingPath)
                            needChange = true;
                    }
                }
                if (needChange)
                    reportProgAssociation.Delete();
            }
            if (!reportProgAssociation.Exists)
            {
                reportProgAssociation.Create(progDescription, new ProgramVerb(openVerb, command));
                reportProgAssociation.DefaultIcon = new ProgramIcon(executingPath, iconIndex);
            }
        }

        public static void TryAssociateFilesIfNeed()
        {
            try
            {
                AssociateFilesIfNeed();
            }
            catch (Exception ex)
            {
                // Failures are only traced, so a registration error does not stop the viewer from
                // starting.
                Trace.WriteLine("Method call failed: " + ex.ToString());                
            }
        }

        public static void AssociateFilesIfNeed()
        {
            AssociateFileIfNeed(Constants.NotifyFileExtension,
                Constants.NotifyProgId,
                Constants.NotifyProgDescription,
                Constants.NotifyProgIconIndex);
        }
    }
}
