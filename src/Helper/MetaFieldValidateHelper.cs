/*
 * Checks a metadata sheet in two ways. The boolean checks are used on import and stop at the first
 * problem. The annotating versions write a message as a cell comment on each problem, so the user
 * gets back a marked-up workbook. ValidateMetaFields runs the annotating path over the header,
 * every data row and the duplicate check.
 */
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Metadata.ExportBusiness.Constants;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;

using Enumerable = System.Linq.Enumerable;
using GALREVAN.Framework.BackgroundProcesses.ImportExport;

namespace GALREVAN.Metadata.ExportBusiness.Helper
{
    public static class MetaFieldValidateHelper
    {
        /// <summary>
        /// A name counts as duplicated only when a top-level field shares it with another field, so
        /// two children with the same name under different parents pass. Each step enumerates the
        /// sequence again, so the cost grows with the square of the field count.
        /// </summary>
        public static bool IsDuplicateFieldName(IEnumerable<MetaField> metaFields)
        {
            for (int i = 0; i < Enumerable.Count(metaFields); i++)
            {
                if (Enumerable.Count(metaFields, x => x.FieldName == Enumerable.ElementAt(metaFields, i).FieldName) > 1)
                {
                    if (!Enumerable.ElementAt(metaFields, i).ParentId.HasValue)
                    {
                        return true;
                    }                    
                }
            }
            return false;
        }

        /// <summary>
        /// BuildMetaField leaves Id empty only when column 1 was blank.
        /// </summary>
        public static bool IsFieldsEmpty(MetaField metaField, int index)
        {
            if (string.IsNullOrWhiteSpace(metaField.FieldName))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(metaField.DisplayName))
            {
                return true;
            }

            if (metaField.Id == Guid.Empty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Columns after the expected headers are ignored. The comparison is exact, so a difference
        /// in case or spacing fails.
        /// </summary>
        public static bool IsHeaderFormat(IRange range, IEnumerable<string> originalHeaders)
        {
            for (int i = 0; i < Enumerable.Count(originalHeaders); i++)
            {
                if (Enumerable.ElementAt(originalHeaders, i) != range[1, i + 1].Text)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Assumes list position i came from sheet row i + 2, as ValidateMetaFields builds it; the
        /// comment goes on column 1 of that row.
        /// </summary>
        public static void DuplicateFieldNameValidate(IRange range, IEnumerable<MetaField> metaFields)
        {
            for (int i = 0; i < Enumerable.Count(metaFields); i++)
            {
                if (Enumerable.Count(metaFields, x => x.FieldName == Enumerable.ElementAt(metaFields, i).FieldName) > 1)
                {
                    if (!Enumerable.ElementAt(metaFields, i).ParentId.HasValue)
                    {
                        range[i + 2, 1].AddCommentIfNotNull().Text = ValidateInfo.DontDuplicateFieldName;
                    }                    
                }
            }
        }

        public static void HeaderValidate(IWorksheet worksheet, IEnumerable<string> originalHeaders)
        {
            for (int i = 0; i < Enumerable.Count(originalHeaders); i++)
            {
                if (Enumerable.ElementAt(originalHeaders, i) != worksheet.Range[1, i + 1].Text)
                {
                    worksheet.Range[1, i + 1].AddCommentIfNotNull().Text = ValidateInfo.InvalidHeaderFormat;
                }
            }
        }

        public static void RequiredFieldValidate(IRange range, MetaField metaField, int index)
        {
            if (string.IsNullOrWhiteSpace(metaField.FieldName))
            {
                range[index, 1].AddCommentIfNotNull().Text = ValidateInfo.CodeNotEmpty;
            }
            if (string.IsNullOrWhiteSpace(metaField.DisplayName))
            {
                range[index, 3].AddCommentIfNotNull().Text = ValidateInfo.NameNodeEmpty;
            }
            // Id is empty whenever column 1 was blank, so a child name without a parent name is
            // flagged on column 2 as well as on column 1.
            if (metaField.Id == Guid.Empty)
            {
                range[index, 2].AddCommentIfNotNull().Text = ValidateInfo.ChildWithoutParentId;
            }
        }

        public static void ValidateMetaFields(ExcelFileHandler handler)
        {
            var worksheet = handler.GetWorksheet(0);

            HeaderValidate(worksheet, ValidateInfo.HeaderOriginal);

            int rowCount = worksheet.Range.LastRow;

            var metaFields = new List<MetaField>();

            for (int i = 0; i < rowCount - 1; i++)
            {
                // Guid.Empty is enough as the parent here, because child rows still get a ParentId
                // value, which is all the duplicate check reads. Unlike the import path, every row
                // is checked and annotated instead of stopping at the first problem.
                var metaField = MetaFieldHelper.BuildMetaField(worksheet.Range, Guid.Empty, i+2);
                RequiredFieldValidate(worksheet.Range, metaField, i + 2);
                metaFields.Add(metaField);
            }
            DuplicateFieldNameValidate(worksheet.Range, metaFields);
        }
    }
}
