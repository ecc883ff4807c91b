using GALREVAN.Framework.Entities.Metadata;
using System.Collections.Generic;

namespace GALREVAN.Metadata.Models
{
    /// <summary>
    /// The fields read from an uploaded sheet. An invalid sheet gives IsInvalid true and no MetaFields.
    /// </summary>
    public class MetaFieldValidationResponseModel
    {
        public bool IsInvalid { get; set; }

        public List<MetaField> MetaFields { get; set; }
    }
}
