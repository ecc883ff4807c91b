// Stand-in for the GALREVAN framework that a host brings: only the types and members that this
// library calls. ExcelFileHandler works on the Syncfusion.XlsIO stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using GALREVAN.Framework.Common.Configs;
using GALREVAN.Framework.Entities.Metadata.Enums;
using Syncfusion.XlsIO;

namespace GALREVAN.Framework.Common.Configs
{
    /// <summary>
    /// The TokenProviderSettings section; nothing in this library reads a member of it.
    /// </summary>
    public class TokenProviderSettings
    {
    }
}

namespace GALREVAN.Framework.Common
{
    /// <summary>
    /// One page of a query's results.
    /// </summary>
    public class Pagination<T>
    {
        public List<T> Content { get; set; } = new List<T>();
    }
}

namespace GALREVAN.Framework.Entities.Metadata.Enums
{
    public enum MetafieldTypeEnum
    {
        Text,
        Number,
        Email,
        DateTime,
        XDateTime,
        ShortDate,
        SmallDateTime,
        Bit,
        Guid
    }
}

namespace GALREVAN.Framework.Entities.Metadata
{
    public class MetaField
    {
        public Guid Id { get; set; }

        public Guid? ParentId { get; set; }

        public string FieldName { get; set; }

        public string DisplayName { get; set; }

        public MetafieldTypeEnum FieldType { get; set; }

        public bool AllowNulls { get; set; }

        public bool AllowSearch { get; set; }

        public bool AllowToView { get; set; }

        public bool AllowToModify { get; set; }

        public string DefaultValue { get; set; }

        public string FieldSelectionValues { get; set; }

        public string FieldValueTexts { get; set; }

        public string FieldValues { get; set; }

        public int SortOrder { get; set; }
    }
}

namespace GALREVAN.Framework.Hangfire
{
    /// <summary>
    /// Marks a background job that the host's Hangfire queue must not queue twice. The queue reads
    /// it; nothing here runs a queue, so the attribute only marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DisableMultipleQueuedItemsFilter : Attribute
    {
    }
}

namespace GALREVAN.Framework.BackgroundProcesses.ImportExport
{
    public abstract class BaseImportExportService
    {
        protected BaseImportExportService(TokenProviderSettings tokenProviderSettings, IConfiguration configuration)
        {
        }

        /// <summary>
        /// Creates rootPath when missing and deletes an old export and an old temp file, as the
        /// CSV exports do. The caller writes TempPath and renames it to FilePath.
        /// </summary>
        protected (string TempPath, string FilePath) PrepareFileExport(string rootPath, string filename)
        {
            var tempPath = Path.Combine(rootPath, $"temp_{filename}");
            var filePath = Path.Combine(rootPath, filename);

            Directory.CreateDirectory(rootPath);
            File.Delete(filePath);
            File.Delete(tempPath);

            return (tempPath, filePath);
        }
    }

    /// <summary>
    /// Holds one xlsx file open, and its workbook once DefaultConfigureExcel has loaded it.
    /// </summary>
    public class ExcelFileHandler : IDisposable
    {
        private readonly FileStream _stream;

        private Workbook _workbook;

        public ExcelFileHandler(string filePath, FileMode fileMode)
        {
            _stream = new FileStream(filePath, fileMode);
        }

        /// <summary>
        /// Writes the upload's bytes to filePath and keeps that file open.
        /// </summary>
        public ExcelFileHandler(string filePath, IFormFile file) : this(filePath, FileMode.Create)
        {
            file.CopyTo(_stream);
            _stream.Position = 0;
        }

        public void DefaultConfigureExcel()
        {
            _workbook = new Workbook(_stream);
        }

        public IWorksheet GetWorksheet(int index) => _workbook[index];

        public IStyle CreateStyleTableRowCenter()
        {
            var style = _workbook.CreateStyle();
            style.HorizontalAlignment = XLAlignmentHorizontalValues.Center;
            style.Borders = XLBorderStyleValues.Thin;
            return style;
        }

        public void SaveFileStream(string filePath)
        {
            using (var output = new FileStream(filePath, FileMode.Create))
            {
                _workbook.SaveAs(output);
            }
        }

        public void Dispose()
        {
            _workbook?.Dispose();
            _stream.Dispose();
        }
    }
}
