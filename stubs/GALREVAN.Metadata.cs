// Stand-in for the metadata service that a host registers as IMetaClassService, and for its
// MetaClass entity: InMemoryMetaClassService keeps the classes in memory, and a host registers it as
// a singleton.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Metadata.Entities;
using Newtonsoft.Json;

namespace GALREVAN.Metadata.Entities
{
    /// <summary>
    /// The columns come in the order that the CSV import reads them.
    /// </summary>
    public class MetaClass
    {
        public Guid Id { get; set; }

        public string Type { get; set; }

        public string Code { get; set; }

        public string FriendlyName { get; set; }

        public string Description { get; set; }

        public string MetaFieldsJson { get; set; }

        public string MetadataProvider { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public int? Order { get; set; }

        public Guid ApplicationId { get; set; }

        /// <summary>
        /// The fields that MetaFieldsJson holds.
        /// </summary>
        public List<MetaField> MetaFields
        {
            get => string.IsNullOrEmpty(MetaFieldsJson) ? null : JsonConvert.DeserializeObject<List<MetaField>>(MetaFieldsJson);
            set => MetaFieldsJson = JsonConvert.SerializeObject(value);
        }
    }
}

namespace GALREVAN.Metadata.Business
{
    public class MetaClassQueryModel
    {
        /// <summary>
        /// 1-based.
        /// </summary>
        public int PageNumber { get; set; } = 1;

        public int PageSize { get; set; } = 10;
    }

    public interface IMetaClassService
    {
        Task<MetaClass> FindAsync(Guid applicationId, Guid id);

        Task<MetaClass> FindByCodeAsync(Guid applicationId, string code);

        Task<Pagination<MetaClass>> GetAllAsync(Guid applicationId, MetaClassQueryModel queryModel);

        Task SaveAsync(Guid applicationId, MetaClass metaClass);
    }

    /// <summary>
    /// Classes of every application in saving order, which is the order of its pages.
    /// </summary>
    public class InMemoryMetaClassService : IMetaClassService
    {
        private readonly List<MetaClass> _metaClasses = new List<MetaClass>();

        public Task<MetaClass> FindAsync(Guid applicationId, Guid id)
        {
            return Task.FromResult(_metaClasses.FirstOrDefault(x => x.ApplicationId == applicationId && x.Id == id));
        }

        public Task<MetaClass> FindByCodeAsync(Guid applicationId, string code)
        {
            return Task.FromResult(_metaClasses.FirstOrDefault(x => x.ApplicationId == applicationId && x.Code == code));
        }

        public Task<Pagination<MetaClass>> GetAllAsync(Guid applicationId, MetaClassQueryModel queryModel)
        {
            var content = _metaClasses.Where(x => x.ApplicationId == applicationId)
                                      .Skip((queryModel.PageNumber - 1) * queryModel.PageSize)
                                      .Take(queryModel.PageSize)
                                      .ToList();
            return Task.FromResult(new Pagination<MetaClass> { Content = content });
        }

        /// <summary>
        /// Replaces the class with the same Id, or adds it.
        /// </summary>
        public Task SaveAsync(Guid applicationId, MetaClass metaClass)
        {
            metaClass.ApplicationId = applicationId;
            var index = _metaClasses.FindIndex(x => x.Id == metaClass.Id);
            if (index >= 0)
            {
                _metaClasses[index] = metaClass;
            }
            else
            {
                _metaClasses.Add(metaClass);
            }
            return Task.CompletedTask;
        }
    }
}
