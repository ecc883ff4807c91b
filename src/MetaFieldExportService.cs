/*
 * Runs the Excel and JSON flows for a meta class's fields. SaveToFile fills a copy of the template
 * workbook from stored fields, and GetValidatedFile annotates an uploaded workbook with validation
 * comments. ExtractMetaFields turns an upload into fields or an invalid flag. Each of these three
 * deletes its input workbook when done, while the JSON pair writes fields through a temp file and
 * reads them back, reporting failures as ArgumentException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GALREVAN.Framework.BackgroundProcesses.ImportExport;
using GALREVAN.Framework.Common.Configs;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Framework.Hangfire;
using GALREVAN.Metadata.Business;
using GALREVAN.Metadata.ExportBusiness.Constants;
using GALREVAN.Metadata.ExportBusiness.Helper;
using GALREVAN.Metadata.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.Metadata.ExportBusiness
{
    public class MetaFieldExportService : BaseImportExportService, IMetaFieldExportService
    {
        private readonly IMetaClassService _metaClassService;
        private readonly TokenProviderSettings _tokenProviderSettings;

        public MetaFieldExportService(IMetaClassService metaClassService,
                                        TokenProviderSettings tokenProviderSettings,
                                        IConfiguration configuration) : base(tokenProviderSettings, configuration)
        {
            _metaClassService = metaClassService;
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task SaveToFile(Guid applicationId, Guid metaClassId, string pathVirtualFile, string filePath)
        {
            ExcelFileHandler handler = null;
            try
            {
                var metaClass = await _metaClassService.FindAsync(applicationId, metaClassId);

                // Returning here still runs the finally block, so the input copy is removed even
                // when nothing is exported and no output file is written.
                if (metaClass == null || metaClass.MetaFields == null || !metaClass.MetaFields.Any())
                {
                    return;
                }

                handler = new ExcelFileHandler(pathVirtualFile, FileMode.Open);
                handler.DefaultConfigureExcel();
                MetaFieldHelper.BuildWorksheet(handler, metaClass.MetaFields);
                handler.SaveFileStream(filePath);
            }
            catch (Exception ex)
            {
                // Rethrows with the same message and keeps the original exception as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // The handler is disposed before its file is deleted, whether the work succeeded,
                // failed or returned early.
                handler?.Dispose();
                File.Delete(pathVirtualFile);
            }
        }

        [DisableMultipleQueuedItemsFilter]
        public Task GetValidatedFile(string pathUploadFile, string filePath)
        {
            ExcelFileHandler handler = null;
            try
            {
                handler = new ExcelFileHandler(pathUploadFile, FileMode.Open);
                handler.DefaultConfigureExcel();

                // Checks and annotates every row, so the file saved to filePath carries all the
                // comments.
                MetaFieldValidateHelper.ValidateMetaFields(handler);

                handler.SaveFileStream(filePath);

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                handler?.Dispose();
                File.Delete(pathUploadFile);
            }
        }

        public async Task<MetaFieldValidationResponseModel> ExtractMetaFields(IFormFile file)
        {
            // This runs before the try, so a missing or empty upload throws before any file exists
            // to clean up.
            var filePath = ExportExcelHelper.GetPathByFile(MetaFieldFileInfo.ImportFolderPath, file);

            ExcelFileHandler handler = null;

            try
            {
                handler = new ExcelFileHandler(filePath, file);
                handler.DefaultConfigureExcel();
                // When the header, a row or the duplicate check fails, the model has IsInvalid set
                // and carries no fields.
                var responseModel = MetaFieldHelper.BuildMetaFieldsAndValidate(handler);
                return await Task.FromResult(responseModel);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                handler?.Dispose();
                File.Delete(filePath);
            }
        }

        [DisableMultipleQueuedItemsFilter]
        public async Task ExportJsonMetaFields(Guid applicationId, Guid metaClassId, string rootPath, string filename)
        {
            var metaClass = await _metaClassService.FindAsync(applicationId, metaClassId);

            if (metaClass is null)
            {
                throw new ArgumentException("MetaClassNotFound");
            }

            var jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            // A null MetaFields serialises as "null", which ReadJsonMetaFields returns as null.
            var content = JsonConvert.SerializeObject(metaClass.MetaFields, Formatting.Indented, jsonSettings);

            // PrepareFileExport comes from the base class. The content is written to its TempPath
            // and moved to FilePath once fully written.
            var filePathExport = PrepareFileExport(rootPath, filename);

            await File.WriteAllTextAsync(filePathExport.TempPath, content);

            File.Move(filePathExport.TempPath, filePathExport.FilePath);
        }

        /// <summary>
        /// Every failure surfaces as ArgumentException. A missing file gives "FileNotFound", and
        /// empty content gives "FileContentIsEmpty" through the general catch. Malformed JSON gives
        /// the parser's own message, because Json.NET raises its own exception type rather than
        /// FormatException.
        /// </summary>
        public async Task<IEnumerable<MetaField>> ReadJsonMetaFields(string filePath)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    string jsonString = reader.ReadToEnd();
                    if (string.IsNullOrEmpty(jsonString))
                    {
                        throw new Exception("FileContentIsEmpty");
                    }
                    var data = JsonConvert.DeserializeObject<IEnumerable<MetaField>>(jsonString);
                    await Task.Delay(0);
                    if (data is null)
                    {
                        return null;
                    }
                    return data;
                }
            }
            catch (FileNotFoundException)
            {
                throw new ArgumentException("FileNotFound");
            }
            catch (FormatException)
            {
                throw new ArgumentException("FileNotCorrectFormat");
            }
            catch (Exception ex)
            {
                throw new ArgumentException(ex.Message);
            }
        }
    }
}
