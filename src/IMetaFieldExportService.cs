using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Metadata.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.Metadata.ExportBusiness
{
    /// <summary>
    /// Contract for moving meta-field definitions between uploads, files and JSON; only signatures
    /// are declared here, so behaviour on empty or invalid files depends on the implementation.
    /// </summary>
    public interface IMetaFieldExportService
    {
        /// <summary>
        /// Get validated file
        /// </summary>
        Task GetValidatedFile(string pathUploadFile, string filePath);

        /// <summary>
        /// Extract MetaFields
        /// </summary>
        Task<MetaFieldValidationResponseModel> ExtractMetaFields(IFormFile file);

        /// <summary>
        /// Save to file
        /// </summary>
        Task SaveToFile(Guid applicationId, Guid metaClassId, string pathVirtualFile, string filePath);

        /// <summary>
        /// Export Json MetaFields
        /// </summary>
        Task ExportJsonMetaFields(Guid applicationId, Guid metaClassId, string rootPath, string filename);

        /// <summary>
        /// Reads meta-field definitions back from a JSON file at the given path.
        /// </summary>
        Task<IEnumerable<MetaField>> ReadJsonMetaFields(string filePath);
    }
}
