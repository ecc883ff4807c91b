/*
 * Moves meta classes between the store and semicolon-separated CSV files. Each export clears old
 * output, writes to a "temp_" file and then renames it, so the final name appears only after
 * writing has finished. Import reads rows by column position, matches each row by Code to reuse an
 * existing Id, and then saves them one by one.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.VisualBasic.FileIO;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Hangfire;
using GALREVAN.Metadata.Business;
using GALREVAN.Metadata.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace GALREVAN.Metadata.ExportBusiness
{
    public class MetaClassImportExportService : IMetaClassImportExportService
    {
        private readonly IMetaClassService _metaClassService;

        public MetaClassImportExportService(IMetaClassService metaClassService)
        {
            _metaClassService = metaClassService;
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task ExportCsvMetaClass(Guid applicationId, Guid id, string rootPath, string filename)
        {
            var tempFileName = $"temp_{filename}";
            var tempPath = Path.Combine(rootPath, tempFileName);

            var filePath = Path.Combine(rootPath, filename);

            // Ensure directory exists
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            // Delete old file and temp file if it exists
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            var entity = await _metaClassService.FindAsync(applicationId, id);

            AppendToCsvFile(tempPath, new List<MetaClass> { entity });

            // File.Move fails when the destination already exists, which is why the final file was
            // deleted beforehand.
            File.Move(tempPath, filePath);
        }

        /// <summary>
        /// A header row is written only when the file does not exist yet. Both exports delete the
        /// temp file first, so their output always starts with the header that ReadCsvFile skips.
        /// Records are appended using the invariant culture with ";" as the separator.
        /// </summary>
        private void AppendToCsvFile(string filePath, IEnumerable<MetaClass> entities)
        {
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = !File.Exists(filePath), // Write header only if the file is new
                Delimiter = ";"
            };

            using (var stream = new StreamWriter(filePath, append: true))
            using (var csv = new CsvWriter(stream, config))
            {
                csv.WriteRecords(entities);
            }
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task ExportCsvMetaClasses(Guid applicationId, MetaClassQueryModel queryModel, string rootPath, string filename)
        {
            var tempFileName = $"temp_{filename}";
            var tempPath = Path.Combine(rootPath, tempFileName);

            var filePath = Path.Combine(rootPath, filename);

            // Ensure directory exists
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            // Delete old file and temp file if it exists
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            // Only the Content of the result for queryModel is written.
            var pagination = await _metaClassService.GetAllAsync(applicationId, queryModel);

            AppendToCsvFile(tempPath, pagination.Content);

            File.Move(tempPath, filePath);
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task ImportCsvMetaClasses(Guid applicationId, string filePath)
        {
            var metaClasses = ReadCsvFile(filePath);

            // This first pass gives each row the Id of the stored class with the same Code, or a
            // new Guid, so saving updates existing classes and adds new ones. The Id read from the
            // file is discarded and ApplicationId is set to the caller's. All lookups finish
            // before any save starts.
            foreach (var metaClass in metaClasses)
            {
                var findMetaClass = await _metaClassService.FindByCodeAsync(applicationId, metaClass.Code);
                metaClass.Id = findMetaClass != null ? findMetaClass.Id : Guid.NewGuid();
                metaClass.ApplicationId = applicationId;
            }
            foreach (var metaClass in metaClasses)
            {
                await _metaClassService.SaveAsync(applicationId, metaClass);
            }
        }

        /// <summary>
        /// Skips the first line as the header, then maps fields by fixed position: Id, Type, Code,
        /// FriendlyName, Description, MetaFieldsJson, MetadataProvider, IsActive, IsDeleted, Order.
        /// Empty flag columns become false and an empty Order becomes null. A row with fewer than
        /// ten fields, or with an unparsable Guid, bool or int, throws and ends the read.
        /// </summary>
        public List<MetaClass> ReadCsvFile(string filePath)
        {
            var metaClasses = new List<MetaClass>();

            using (TextFieldParser parser = new TextFieldParser(filePath))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(";");
                if (!parser.EndOfData) parser.ReadLine();

                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();

                    var metaClass = new MetaClass
                    {
                        Id = Guid.Parse(fields[0]),
                        Type = fields[1],
                        Code = fields[2],
                        FriendlyName = fields[3],
                        Description = fields[4],
                        MetaFieldsJson = fields[5],
                        MetadataProvider = fields[6],
                        IsActive = !string.IsNullOrEmpty(fields[7]) && bool.Parse(fields[7]),
                        IsDeleted = !string.IsNullOrEmpty(fields[8]) && bool.Parse(fields[8]),
                        Order = string.IsNullOrEmpty(fields[9]) ? null : int.Parse(fields[9])
                    };

                    metaClasses.Add(metaClass);
                }
            }

            return metaClasses;
        }
    }
}
