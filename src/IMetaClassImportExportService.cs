using GALREVAN.Metadata.Business;
using System;
using System.Threading.Tasks;

namespace GALREVAN.Metadata.ExportBusiness;

/// <summary>
/// Interface MetaClass import export service
/// </summary>
public interface IMetaClassImportExportService
{
    /// <summary>
    /// Export to csv MetaClass async
    /// </summary>
    /// <param name="applicationId">applicationId</param>
    /// <param name="id">id</param>
    /// <param name="rootPath">rootPath</param>
    /// <param name="filename">filename</param>
    Task ExportCsvMetaClass(Guid applicationId, Guid id, string rootPath, string filename);

    /// <summary>
    /// Export to csv MetaClasses
    /// </summary>
    /// <param name="applicationId">applicationId</param>
    /// <param name="queryModel">queryModel</param>
    /// <param name="rootPath">rootPath</param>
    /// <param name="filename">filename</param>
    Task ExportCsvMetaClasses(Guid applicationId, MetaClassQueryModel queryModel, string rootPath, string filename);

    /// <summary>
    /// Import csv MetaClasses
    /// </summary>
    /// <param name="applicationId">applicationId</param>
    /// <param name="filePath">filePath</param>
    Task ImportCsvMetaClasses(Guid applicationId, string filePath);
}
