/*
 * Provides extensions and path helpers shared by the Excel code. They convert field types and
 * flags to the text stored in cells and back, replace cell comments, and build paths for uploaded
 * files and for per-export copies of the template workbook.
 */
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Metadata.ExportBusiness.Constants;
using Syncfusion.XlsIO;
using System.IO;
using System;

using Enumerable = System.Linq.Enumerable;

namespace GALREVAN.Metadata.ExportBusiness.Helper
{
    public static class ExportExcelHelper
    {
        /// <summary>
        /// Any existing comment is removed first, so the cell ends up with one comment holding the
        /// latest message; the caller sets the text on the returned rich text.
        /// </summary>
        public static IRichTextString AddCommentIfNotNull(this IRange range)
        {
            if (range.Comment != null)
            {
                range.Comment.Remove();
            }
            return range.AddComment().RichText;
        }

        /// <summary>
        /// Any unrecognised string, including empty text or null, falls back to Text, so a typo in
        /// the type column yields a Text field rather than an error.
        /// </summary>
        public static MetafieldTypeEnum ToMetafieldTypeEnum(this string text)
        {
            switch (text)
            {
                case "Number":
                    return MetafieldTypeEnum.Number;
                case "Email":
                    return MetafieldTypeEnum.Email;
                case "DateTime":
                    return MetafieldTypeEnum.DateTime;
                case "XDateTime":
                    return MetafieldTypeEnum.XDateTime;
                case "ShortDate":
                    return MetafieldTypeEnum.ShortDate;
                case "SmallDateTime":
                    return MetafieldTypeEnum.SmallDateTime;
                case "Bit":
                    return MetafieldTypeEnum.Bit;
                case "Guid":
                    return MetafieldTypeEnum.Guid;
                case "Text":
                    return MetafieldTypeEnum.Text;
                default:
                    return MetafieldTypeEnum.Text;
            }
        }

        /// <summary>
        /// Uses the same names as ToMetafieldTypeEnum, so a field written to a sheet reads back
        /// with the same type.
        /// </summary>
        public static string MetafieldTypeEnumToString(this MetafieldTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case MetafieldTypeEnum.Number:
                    return "Number";
                case MetafieldTypeEnum.Email:
                    return "Email";
                case MetafieldTypeEnum.DateTime:
                    return "DateTime";
                case MetafieldTypeEnum.XDateTime:
                    return "XDateTime";
                case MetafieldTypeEnum.ShortDate:
                    return "ShortDate";
                case MetafieldTypeEnum.SmallDateTime:
                    return "SmallDateTime";
                case MetafieldTypeEnum.Bit:
                    return "Bit";
                case MetafieldTypeEnum.Guid:
                    return "Guid";
                case MetafieldTypeEnum.Text:
                    return "Text";
                default:
                    return "Text";
            }
        }

        /// <summary>
        /// BuildMetaField treats only "0" as false, so flags written here read back unchanged.
        /// </summary>
        public static string ConvertBoolToString(this bool value)
        {
            if (value) return "1";
            else return "0";
        }

        /// <summary>
        /// Rejects a missing or zero-length upload. Path.GetFileName drops any directory part of
        /// the client's file name, and the GUID prefix keeps uploads with the same name apart:
        /// "a.xlsx" becomes "Upload_&lt;guid&gt;_a.xlsx" under rootPath.
        /// </summary>
        public static string GetPathByFile(string rootPath, IFormFile source)
        {
            if (source == null || source.Length <= 0)
            {
                throw new FileLoadException("File Upload Error");
            }

            var fileName = Path.GetFileName(source.FileName);

            return Path.Combine(rootPath, $"Upload_{Guid.NewGuid()}_{fileName}");
        }

        public static string GetTemplateFilePath()
        {
            return Path.Combine(MetaFieldFileInfo.ExportFolderPath, $"{MetaFieldFileInfo.TemplateFileName}{MetaFieldFileInfo.ExtensionName}");
        }

        /// <summary>
        /// Copies the template into rootPath as "VirtualFile" followed by fileName, overwriting any
        /// earlier copy, so each export fills its own copy and leaves the template unchanged.
        /// </summary>
        public static string CreateFileVirtual(string rootPath, string fileName)
        {
            var templateFilePath = Path.Combine(MetaFieldFileInfo.ExportFolderPath, $"{MetaFieldFileInfo.TemplateFileName}{MetaFieldFileInfo.ExtensionName}");

            var virtualFilePath = Path.Combine(rootPath, $"{MetaFieldFileInfo.VirtualFileName}{fileName}");

            File.Copy(templateFilePath, virtualFilePath, true);

            return virtualFilePath;
        }
    }
}
