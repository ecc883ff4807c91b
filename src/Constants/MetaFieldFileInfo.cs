/*
 * Holds the folder names, file names and extension that the helpers combine into paths. The import
 * and export folder paths are static fields built under the application base directory when the
 * class is first used. The template path is the export folder, the template name and ".xlsx".
 */
using System;
using System.IO;

namespace GALREVAN.Metadata.ExportBusiness.Constants
{
    public static class MetaFieldFileInfo
    {
        public const string ImportFolderName = "Import";

        public static string ImportFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ImportFolderName);

        public const string ExportFolderName = "Export";

        public static string ExportFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ExportFolderName);

        public const string TemplateFileName = "MetaFieldTemplateFile";

        public const string ExportFileName = "ExportFile";

        public const string VirtualFileName = "VirtualFile";

        public const string ValidatedFile = "ValidatedFile";

        public const string ExtensionName = ".xlsx";

        public const string FileUploadError = "File upload failed";
    }
}
